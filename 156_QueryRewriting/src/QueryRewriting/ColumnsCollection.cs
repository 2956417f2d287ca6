/*
 * Describes the 26-column layout of the column-metadata table and builds the commands that read it
 * and write to it, then turns rows read back into ColumnInfo2 objects and those objects into a
 * DataTable. The constructor must call Initialize before anything else, because the definition
 * list and every prebuilt command depend on the session it stores. GetColumns and GetColumnList
 * start from the prebuilt select and list commands and add equality filters for whichever of
 * catalog, schema and table are non-null. BuildQuery returns the parameterised write command.
 * ReadColumns expects rows in the order of the ColumnsCommand select list.
 */
using System;
using System.Data;

namespace QueryRewriting
{
	/// <summary>
	/// Not sealed: IndexesCollection derives from it and puts its own commands into the three
	/// protected internal fields, so the inherited GetColumns, GetColumnList and BuildQuery then
	/// run against index metadata.
	/// </summary>
	internal class ColumnsCollection : SchemaCollection
	{
		public ColumnsCollection(SelectQuery session)
		{
			// Capacity 26 equals the number of definitions added below. Initialize comes first
			// because it creates the list filled next and stores the session the Build helpers
			// read.
			base.Initialize(session, 26);
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Index", "INTEGER", "10"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Ordinal", "INTEGER", "10"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("TableName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Precision", "INTEGER", "10"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Scale", "INTEGER", "10"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("DataType", "INTEGER", "10"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsHidden", "BIT", "5"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsNullable", "BIT", "5"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsReadonly", "BIT", "5"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsKey", "BIT", "5"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Description", "TEXT", "5000"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Reference", "VARCHAR", "2000"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("TableType", "VARCHAR", "50"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Version", "VARCHAR", "50"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Edition", "VARCHAR", "50"));
			// The select list order fixes the positions ReadColumns reads: Ordinal is 0, ExtraInfo
			// 19 and CreateTime 20. It selects 23 of the 26 defined columns, leaving out Index,
			// DataTypeName and TableType, and passes no filter or sort columns.
			this.ColumnsCommand = base.BuildSchemaCommand(new string[]
			{
				"Ordinal",
				"CatalogName",
				"SchemaName",
				"TableName",
				"ColumnName",
				"ColumnSize",
				"Precision",
				"Scale",
				"DataType",
				"BinaryDataType",
				"IsDbGenerated",
				"IsOwnedByDB",
				"IsHidden",
				"IsNullable",
				"IsReadonly",
				"IsKey",
				"IsAutoIncrement",
				"Description",
				"Reference",
				"ExtraInfo",
				"CreateTime",
				"Version",
				"Edition"
			}, null, null, null);
			this.ListCommand = base.BuildFilterSelector(null, null);
			// Writes the same 23 columns. The first 21 take placeholders @p0 to @p20 in order, so
			// @p0 binds Ordinal and @p20 binds CreateTime, while Version and Edition are fixed to
			// the metadata strings rather than bound.
			this.ColumnsQuery = base.BuildParameterCommand(new string[]
			{
				"Ordinal",
				"CatalogName",
				"SchemaName",
				"TableName",
				"ColumnName",
				"ColumnSize",
				"Precision",
				"Scale",
				"DataType",
				"BinaryDataType",
				"IsDbGenerated",
				"IsOwnedByDB",
				"IsHidden",
				"IsNullable",
				"IsReadonly",
				"IsKey",
				"IsAutoIncrement",
				"Description",
				"Reference",
				"ExtraInfo",
				"CreateTime",
				"Version",
				"Edition"
			}, new object[]
			{
				new VariableExpression("@p0"),
				new VariableExpression("@p1"),
				new VariableExpression("@p2"),
				new VariableExpression("@p3"),
				new VariableExpression("@p4"),
				new VariableExpression("@p5"),
				new VariableExpression("@p6"),
				new VariableExpression("@p7"),
				new VariableExpression("@p8"),
				new VariableExpression("@p9"),
				new VariableExpression("@p10"),
				new VariableExpression("@p11"),
				new VariableExpression("@p12"),
				new VariableExpression("@p13"),
				new VariableExpression("@p14"),
				new VariableExpression("@p15"),
				new VariableExpression("@p16"),
				new VariableExpression("@p17"),
				new VariableExpression("@p18"),
				new VariableExpression("@p19"),
				new VariableExpression("@p20"),
				this.VersionText,
				this.EditionText
			});
		}

		/// <summary>
		/// IndexesCollection's constructor calls this one implicitly, so none of the setup in the
		/// constructor above runs for that subclass; it does its own Initialize and command setup.
		/// </summary>
		protected internal ColumnsCollection()
		{
		}

		public QueryExecution GetColumns(string catalog, string schema, string table)
		{
			// Each call builds a new SelectNode from parts of ColumnsCommand and attaches its
			// filters to that new node.
			SelectNode select = new SelectNode(null);
			select.iM(this.ColumnsCommand.Tv());
			select.ix(this.ColumnsCommand.Th());
			BindParameterList parameters = new BindParameterList();
			ResultList<PredicateNode> filters = new ResultList<PredicateNode>();
			bool hasCatalog = catalog != null;
			if (hasCatalog)
			{
				filters.Add(new BinaryExpression(new ColumnReference("CatalogName"), ConditionOperator.Equal, new VariableExpression("@CatalogName")));
				// The parameter is registered without the '@' used in the placeholder;
				// BuildParameters reconciles the two names when it collects parameters.
				parameters.Add(new BindParameter("CatalogName", catalog));
			}
			bool hasSchema = schema != null;
			if (hasSchema)
			{
				filters.Add(new BinaryExpression(new ColumnReference("SchemaName"), ConditionOperator.Equal, new VariableExpression("@SchemaName")));
				parameters.Add(new BindParameter("SchemaName", schema));
			}
			bool hasTable = table != null;
			if (hasTable)
			{
				filters.Add(new BinaryExpression(new ColumnReference("TableName"), ConditionOperator.Equal, new VariableExpression("@TableName")));
				parameters.Add(new BindParameter("TableName", table));
			}
			bool hasFilters = filters.ra() > 0;
			if (hasFilters)
			{
				select.iw(NameNormalizer.E(filters, LogicalOperator.And));
			}
			select.vo(this.ColumnsCommand.Lg());
			// BuildParameters keeps only the parameters whose names match variables in the new
			// node's filter, so the list passed on is the subset actually referenced.
			QueryExecution result = new QueryExecution(new ICommandText(select), base.BuildParameters(select, parameters));
			return result;
		}

		/// <summary>
		/// Unlike GetColumns, values are embedded as string literals and an empty parameter list is
		/// returned. The filter list always starts with the entry taken from ListCommand, so the
		/// AND combination runs even when all three arguments are null.
		/// </summary>
		public QueryExecution GetColumnList(string catalog, string schema, string table)
		{
			SimpleSelect selector = new SimpleSelect(null);
			selector.iM(this.ListCommand.Tv());
			ResultList<PredicateNode> filters = new ResultList<PredicateNode>();
			filters.Add(this.ListCommand.Tf());
			bool hasCatalog = catalog != null;
			if (hasCatalog)
			{
				filters.Add(new BinaryExpression(new ColumnReference("CatalogName"), ConditionOperator.Equal, new VariableExpression(ValueKind.String, catalog)));
			}
			bool hasSchema = schema != null;
			if (hasSchema)
			{
				filters.Add(new BinaryExpression(new ColumnReference("SchemaName"), ConditionOperator.Equal, new VariableExpression(ValueKind.String, schema)));
			}
			bool hasTable = table != null;
			if (hasTable)
			{
				filters.Add(new BinaryExpression(new ColumnReference("TableName"), ConditionOperator.Equal, new VariableExpression(ValueKind.String, table)));
			}
			selector.iw(NameNormalizer.E(filters, LogicalOperator.And));
			QueryExecution result = new QueryExecution(new ICommandText(selector), new BindParameterList());
			return result;
		}

		public ICommandText BuildQuery()
		{
			ICommandText result = new ICommandText(this.ColumnsQuery);
			return result;
		}

		/// <summary>
		/// Reads every remaining row of items into ColumnInfo2 objects, using fixed positions from
		/// the ColumnsCommand select list. Values are cast directly, so a DBNull in an int, bool or
		/// string position throws InvalidCastException. When there are no rows, no expiry check is
		/// made.
		/// </summary>
		public ColumnInfo2[] ReadColumns(IItemCollection items)
		{
			ResultList<ColumnInfo2> columns = new ResultList<ColumnInfo2>();
			ValueConverter converter = new ValueConverter();
			bool isFirstRow = true;
			while (items.IsReadOnly())
			{
				// Only the first row's CreateTime, at position 20, is checked against MaxAge, so a
				// stale cache throws before any row is kept.
				bool checkExpiry = isFirstRow;
				if (checkExpiry)
				{
					base.ValidateNotExpired(items.GetItemPair(20, 6));
					isFirstRow = false;
				}
				int ordinal = (int)items.GetItemPair(0, 11);
				string catalog = (string)items.GetItemPair(1, 16);
				string schema = (string)items.GetItemPair(2, 16);
				string table = (string)items.GetItemPair(3, 16);
				string column = (string)items.GetItemPair(4, 16);
				int columnSize = (int)items.GetItemPair(5, 11);
				int precision = (int)items.GetItemPair(6, 11);
				int scale = (int)items.GetItemPair(7, 11);
				int dataType = (int)items.GetItemPair(8, 11);
				int binaryDataType = (int)items.GetItemPair(9, 11);
				bool isDbGenerated = (bool)items.GetItemPair(10, 3);
				bool isOwnedByDb = (bool)items.GetItemPair(11, 3);
				bool isHidden = (bool)items.GetItemPair(12, 3);
				bool isNullable = (bool)items.GetItemPair(13, 3);
				bool isReadonly = (bool)items.GetItemPair(14, 3);
				bool isKey = (bool)items.GetItemPair(15, 3);
				bool isAutoIncrement = (bool)items.GetItemPair(16, 3);
				string description = (string)items.GetItemPair(17, 16);
				string reference = (string)items.GetItemPair(18, 16);
				string extraInfo = (string)items.GetItemPair(19, 16);
				// The constructor takes dataType and binaryDataType before columnSize, precision
				// and scale, an order different from the read order above. The ExtraInfo text is
				// passed through ValueConverter before being stored.
				columns.Add(new ColumnInfo2(ordinal, catalog, schema, table, column, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, converter.k(extraInfo)));
			}
			return columns.J();
		}

		/// <summary>
		/// Adds one DataColumn per entry in ColumnDefinitions, with its type derived from the
		/// definition's type name, then one row per ColumnInfo2. Index, DataTypeName and TableType
		/// are never assigned, so they stay DBNull in every row. An empty array gives a table with
		/// columns but no rows.
		/// </summary>
		public DataTable ToDataTable(ColumnInfo2[] columns)
		{
			DataTable dataTable = new DataTable();
			for (int definitionIndex = 0; definitionIndex < this.ColumnDefinitions.Count; definitionIndex++)
			{
				ColumnDefinition definition = this.ColumnDefinitions[definitionIndex];
				int typeCode = TypeMapper.W(definition.g);
				dataTable.Columns.Add(new DataColumn(definition.D, SizeLimits.b(typeCode)));
			}
			ValueConverter converter = new ValueConverter();
			for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
			{
				ColumnInfo2 column = columns[columnIndex];
				DataRow dataRow = dataTable.NewRow();
				dataRow["Ordinal"] = column.S();
				dataRow["CatalogName"] = column.c();
				dataRow["SchemaName"] = column.k();
				dataRow["TableName"] = column.Y();
				dataRow["ColumnName"] = column.J();
				dataRow["ColumnSize"] = column.l();
				dataRow["Precision"] = column.H();
				dataRow["Scale"] = column.U();
				dataRow["DataType"] = column.m();
				dataRow["BinaryDataType"] = column.X();
				dataRow["IsDbGenerated"] = column.R();
				dataRow["IsOwnedByDB"] = column.G();
				dataRow["IsHidden"] = column.O();
				dataRow["IsNullable"] = column.Z();
				dataRow["IsReadonly"] = column.Si();
				dataRow["IsKey"] = column.SS();
				dataRow["IsAutoIncrement"] = column.Sc();
				dataRow["Description"] = column.Sk();
				dataRow["Reference"] = column.SY();
				dataRow["ExtraInfo"] = converter.t(column);
				// CreateTime is the local time at conversion, read separately for each row, not a
				// time stored with the metadata.
				dataRow["CreateTime"] = DateTime.Now;
				dataRow["Version"] = this.VersionText;
				dataRow["Edition"] = this.EditionText;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable;
		}

		/// <summary>
		/// The select template GetColumns builds from; IndexesCollection replaces it with its own.
		/// </summary>
		protected internal SelectNode ColumnsCommand;

		protected internal SimpleSelect ListCommand;

		protected internal UpdateQuery ColumnsQuery;
	}
}
