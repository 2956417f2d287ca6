/*
 * Describes a fixed 26-column metadata table of column details and builds the commands that read,
 * filter and fill it. The constructor registers the column definitions, then builds three
 * templates against one connection: a select query, a base filter command and a parameterized
 * query that gives each column a placeholder or a fixed value. Callers get a QueryExecutor from
 * CreateColumnDefinition or FilterColumns, pass the resulting reader to ReadColumns, and can turn
 * the records into a DataTable with ToDataTable. ReadColumns reads cells by position in the select
 * list built here, so the two must change together.
 */
using System;
using System.Data;

namespace BigQueryConnector
{
	internal class ColumnsSchema : MetadataSchemaBase
	{
		/// <summary>
		/// Select template reused by CreateColumnDefinition; IndexesSchema overwrites it with its
		/// own select list, so the inherited query methods read index rows there.
		/// </summary>
		protected internal QueryList ColumnsQuery;

		/// <summary>
		/// Template whose iu() and iM() values FilterColumns copies into each new command.
		/// </summary>
		protected internal FilterCommand ColumnsFilterCommand;

		protected internal ParameterizedQuery ColumnsParameterizedQuery;

		/// <summary>
		/// Does no setup, so IndexesSchema, which runs this constructor, performs all of its own
		/// initialization.
		/// </summary>
		protected internal ColumnsSchema()
		{
		}

		public ColumnsSchema(DatasetReference connection)
		{
			// Must come first: it sets Connection and creates ColumnDefinitions, which every Add
			// and Build call below uses. The capacity 26 equals the number of definitions added.
			Initialize(connection, 26);
			// base. is needed because this class's own CreateColumnDefinition hides the base one
			// with the same three-string signature but returns a QueryExecutor.
			ColumnDefinitions.Add(base.CreateColumnDefinition("Index", "INTEGER", "10"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("Ordinal", "INTEGER", "10"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("TableName", "VARCHAR", "512"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("Precision", "INTEGER", "10"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("Scale", "INTEGER", "10"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("DataType", "INTEGER", "10"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("IsHidden", "BIT", "5"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("IsNullable", "BIT", "5"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("IsReadonly", "BIT", "5"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("IsKey", "BIT", "5"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("Description", "TEXT", "5000"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("Reference", "VARCHAR", "2000"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("TableType", "VARCHAR", "50"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			ColumnDefinitions.Add(base.CreateColumnDefinition("Version", "VARCHAR", "50"));
			ColumnDefinitions.Add(base.CreateColumnDefinition("Edition", "VARCHAR", "50"));
			// The select list has 23 names: Index, DataTypeName and TableType are declared above
			// but not selected, and no filter or ordering is set. ReadColumns reads by position in
			// this order, for example CreateTime at position 20.
			ColumnsQuery = BuildSchemaQuery(new string[23]
			{
				"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType",
				"IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo",
				"CreateTime", "Version", "Edition"
			}, null, null, null);
			ColumnsFilterCommand = BuildFilterCommand(null, null);
			// Placeholders @p0 to @p20 cover the first 21 names; Version and Edition receive the
			// product strings, which BuildParameterizedQuery turns into string literals, so those
			// two are fixed in the command text rather than bound.
			ColumnsParameterizedQuery = BuildParameterizedQuery(new string[23]
			{
				"Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale", "DataType", "BinaryDataType",
				"IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly", "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo",
				"CreateTime", "Version", "Edition"
			}, new object[23]
			{
				new Literal("@p0"),
				new Literal("@p1"),
				new Literal("@p2"),
				new Literal("@p3"),
				new Literal("@p4"),
				new Literal("@p5"),
				new Literal("@p6"),
				new Literal("@p7"),
				new Literal("@p8"),
				new Literal("@p9"),
				new Literal("@p10"),
				new Literal("@p11"),
				new Literal("@p12"),
				new Literal("@p13"),
				new Literal("@p14"),
				new Literal("@p15"),
				new Literal("@p16"),
				new Literal("@p17"),
				new Literal("@p18"),
				new Literal("@p19"),
				new Literal("@p20"),
				ProductVersion,
				ProductEdition
			});
		}

		public new QueryExecutor CreateColumnDefinition(string catalogName, string schemaName, string tableName)
		{
			QueryList query = new QueryList(null);
			query.nK(ColumnsQuery.iu());
			query.nR(ColumnsQuery.iH());
			ParameterSet parameters = new ParameterSet();
			ConditionBatch<Condition> conditions = new ConditionBatch<Condition>();
			if (catalogName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("CatalogName"), ComparisonOp.Equal, new Literal("@CatalogName")));
				parameters.Add(new NamedParameter("CatalogName", catalogName));
			}
			if (schemaName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("SchemaName"), ComparisonOp.Equal, new Literal("@SchemaName")));
				parameters.Add(new NamedParameter("SchemaName", schemaName));
			}
			if (tableName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("TableName"), ComparisonOp.Equal, new Literal("@TableName")));
				parameters.Add(new NamedParameter("TableName", tableName));
			}
			if (conditions.oo() > 0)
			{
				query.nP(ConditionFactory.L(conditions, LogicalOperator.And));
			}
			query.nd(ColumnsQuery.ua());
			// BuildParameters keeps only the parameters whose names occur as placeholders in the
			// query's conditions, so the executor receives exactly those the filter uses.
			QueryExecutor result = new QueryExecutor(new SqlParser(query), BuildParameters(query, parameters));
			return result;
		}

		/// <summary>
		/// Unlike CreateColumnDefinition, embeds the arguments directly as string literals rather
		/// than placeholders, which is why the executor gets an empty ParameterSet. The template's
		/// iM() value is always the first entry, and the batch is combined with AND even when every
		/// argument is null.
		/// </summary>
		public QueryExecutor FilterColumns(string catalogName, string schemaName, string tableName)
		{
			FilterCommand command = new FilterCommand(null);
			command.nK(ColumnsFilterCommand.iu());
			ConditionBatch<Condition> conditions = new ConditionBatch<Condition>();
			conditions.Add(ColumnsFilterCommand.iM());
			if (catalogName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("CatalogName"), ComparisonOp.Equal, new Literal(LiteralKind.String, catalogName)));
			}
			if (schemaName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("SchemaName"), ComparisonOp.Equal, new Literal(LiteralKind.String, schemaName)));
			}
			if (tableName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("TableName"), ComparisonOp.Equal, new Literal(LiteralKind.String, tableName)));
			}
			command.nP(ConditionFactory.L(conditions, LogicalOperator.And));
			QueryExecutor result = new QueryExecutor(new SqlParser(command), new ParameterSet());
			return result;
		}

		public SqlParser GetColumnsCommand()
		{
			// Each call returns a new SqlParser over the template built in the constructor.
			SqlParser result = new SqlParser(ColumnsParameterizedQuery);
			return result;
		}

		/// <summary>
		/// Reads every remaining row into a ColumnRecord and returns them as an array; an empty
		/// reader yields an empty array. Cells are read by position 0 to 20, matching the select
		/// list in the constructor, and cast directly with no default, so each must already hold
		/// the cast type.
		/// </summary>
		public ColumnRecord[] ReadColumns(DataReader reader)
		{
			ConditionBatch<ColumnRecord> records = new ConditionBatch<ColumnRecord>();
			ColumnNameMapper mapper = new ColumnNameMapper();
			bool flag = true;
			while (reader.aV())
			{
				// Only the first row's CreateTime (position 20) is checked; CheckCacheExpiry
				// throws when that stamp plus the configured timeout is already past, which ends
				// the whole read.
				if (flag)
				{
					CheckCacheExpiry(reader.RV(20, 6));
					flag = false;
				}
				int ordinal = (int)reader.RV(0, 11);
				string catalogName = (string)reader.RV(1, 16);
				string schemaName = (string)reader.RV(2, 16);
				string tableName = (string)reader.RV(3, 16);
				string columnName = (string)reader.RV(4, 16);
				int columnSize = (int)reader.RV(5, 11);
				int precision = (int)reader.RV(6, 11);
				int scale = (int)reader.RV(7, 11);
				int dataType = (int)reader.RV(8, 11);
				int binaryDataType = (int)reader.RV(9, 11);
				bool isDbGenerated = (bool)reader.RV(10, 3);
				bool isOwnedByDb = (bool)reader.RV(11, 3);
				bool isHidden = (bool)reader.RV(12, 3);
				bool isNullable = (bool)reader.RV(13, 3);
				bool isReadonly = (bool)reader.RV(14, 3);
				bool isKey = (bool)reader.RV(15, 3);
				bool isAutoIncrement = (bool)reader.RV(16, 3);
				string description = (string)reader.RV(17, 16);
				string reference = (string)reader.RV(18, 16);
				string extraInfo = (string)reader.RV(19, 16);
				// The ColumnRecord constructor takes dataType and binaryDataType before
				// columnSize, precision and scale, unlike the read order above; ExtraInfo passes
				// through mapper.L first.
				records.Add(new ColumnRecord(ordinal, catalogName, schemaName, tableName, columnName, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, mapper.L(extraInfo)));
			}
			ColumnRecord[] result = records.k();
			return result;
		}

		/// <summary>
		/// Creates one DataColumn per definition, including Index, DataTypeName and TableType,
		/// which no assignment below sets, so those cells keep the DataTable default.
		/// </summary>
		public DataTable ToDataTable(ColumnRecord[] records)
		{
			DataTable dataTable = new DataTable();
			for (int i = 0; i < ColumnDefinitions.Count; i++)
			{
				ColumnDefinition definition = ColumnDefinitions[i];
				int type = ColumnNameUtil.t(definition.g);
				dataTable.Columns.Add(new DataColumn(definition.p, Constants.X(type)));
			}
			ColumnNameMapper mapper = new ColumnNameMapper();
			for (int j = 0; j < records.Length; j++)
			{
				ColumnRecord record = records[j];
				DataRow dataRow = dataTable.NewRow();
				dataRow["Ordinal"] = record.k();
				dataRow["CatalogName"] = record.G();
				dataRow["SchemaName"] = record.c();
				dataRow["TableName"] = record.I();
				dataRow["ColumnName"] = record.Q();
				dataRow["DataType"] = record.U();
				dataRow["BinaryDataType"] = record.r();
				dataRow["ColumnSize"] = record.L();
				dataRow["Precision"] = record.N();
				dataRow["Scale"] = record.J();
				dataRow["IsDbGenerated"] = record.O();
				dataRow["IsOwnedByDB"] = record.p();
				dataRow["IsHidden"] = record.wM();
				dataRow["IsNullable"] = record.ww();
				dataRow["IsReadonly"] = record.wY();
				dataRow["IsKey"] = record.wk();
				dataRow["IsAutoIncrement"] = record.wx();
				dataRow["Description"] = record.wG();
				dataRow["Reference"] = record.wc();
				// ExtraInfo comes from mapper.y applied to the whole record rather than from a
				// single getter.
				dataRow["ExtraInfo"] = mapper.y(record);
				// CreateTime is stamped with the local time at which each row is built, not taken
				// from the record.
				dataRow["CreateTime"] = DateTime.Now;
				dataRow["Version"] = ProductVersion;
				dataRow["Edition"] = ProductEdition;
				dataTable.Rows.Add(dataRow);
			}
			DataTable result = dataTable;
			return result;
		}
	}
}
