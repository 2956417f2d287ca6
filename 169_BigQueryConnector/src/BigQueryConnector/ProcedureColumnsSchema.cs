/*
 * Describes the 20-column metadata table of procedure and function parameters and builds its
 * commands the same way ColumnsSchema does: a select template ordered by Index, a base filter and
 * a parameterized query. GetProcedureColumns builds a placeholder-based filtered read,
 * FilterProcedureColumns an inline-literal filter, and ReadProcedureColumns turns reader rows into
 * ProcedureColumnRecord objects. Unlike the column and index readers, it reads through the base
 * ReadInt, ReadString and ReadBool, so null cells get defaults instead of failing a cast.
 */
namespace BigQueryConnector
{
	internal sealed class ProcedureColumnsSchema : MetadataSchemaBase
	{
		private QueryList procedureQuery;

		private FilterCommand procedureFilterCommand;

		private ParameterizedQuery procedureParameterizedQuery;

		public ProcedureColumnsSchema(DatasetReference connection)
		{
			// Runs first so Connection and ColumnDefinitions exist; capacity 20 matches the
			// definitions below. CreateColumnDefinition here is the base definition builder, since
			// this class does not hide it.
			Initialize(connection, 20);
			ColumnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
			ColumnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
			ColumnDefinitions.Add(CreateColumnDefinition("Id", "VARCHAR", "2000"));
			ColumnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			ColumnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			ColumnDefinitions.Add(CreateColumnDefinition("FunctionName", "VARCHAR", "512"));
			ColumnDefinitions.Add(CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
			ColumnDefinitions.Add(CreateColumnDefinition("ParamType", "INTEGER", null));
			ColumnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", null));
			ColumnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", null));
			ColumnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", null));
			ColumnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", null));
			ColumnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", null));
			ColumnDefinitions.Add(CreateColumnDefinition("IsRequired", "BIT", null));
			ColumnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
			ColumnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
			ColumnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			ColumnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			ColumnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
			ColumnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
			// Selects 17 columns, leaving out Index, Version and Edition but sorting ascending by
			// Index; ReadProcedureColumns depends on this order, with CreateTime at position 16.
			procedureQuery = BuildSchemaQuery(new string[17]
			{
				"Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize", "Precision",
				"Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime"
			}, null, null, new string[1]
			{
				"Index"
			});
			procedureFilterCommand = BuildFilterCommand(null, null);
			// Placeholders @p0 to @p17 cover the first 18 names; Version and Edition get the
			// product strings as fixed string literals.
			procedureParameterizedQuery = BuildParameterizedQuery(new string[20]
			{
				"Index", "Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType", "ColumnSize",
				"Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo", "CreateTime", "Version", "Edition"
			}, new object[20]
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
				ProductVersion,
				ProductEdition
			});
		}

		/// <summary>
		/// Same scheme as ColumnsSchema.CreateColumnDefinition, filtering on FunctionName instead
		/// of TableName: each non-null argument adds a placeholder comparison and a NamedParameter,
		/// and BuildParameters keeps those the conditions reference. With all arguments null the
		/// query is unfiltered and no parameters are passed.
		/// </summary>
		public QueryExecutor GetProcedureColumns(string catalogName, string schemaName, string functionName)
		{
			QueryList query = new QueryList(null);
			query.nK(procedureQuery.iu());
			query.nR(procedureQuery.iH());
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
			if (functionName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("FunctionName"), ComparisonOp.Equal, new Literal("@FunctionName")));
				parameters.Add(new NamedParameter("FunctionName", functionName));
			}
			if (conditions.oo() > 0)
			{
				query.nP(ConditionFactory.L(conditions, LogicalOperator.And));
			}
			query.nd(procedureQuery.ua());
			QueryExecutor result = new QueryExecutor(new SqlParser(query), BuildParameters(query, parameters));
			return result;
		}

		/// <summary>
		/// Embeds non-null arguments as string literals after the template's iM() value and
		/// combines them all with AND, so the executor gets an empty parameter set.
		/// </summary>
		public QueryExecutor FilterProcedureColumns(string catalogName, string schemaName, string functionName)
		{
			FilterCommand command = new FilterCommand(null);
			command.nK(procedureFilterCommand.iu());
			ConditionBatch<Condition> conditions = new ConditionBatch<Condition>();
			conditions.Add(procedureFilterCommand.iM());
			if (catalogName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("CatalogName"), ComparisonOp.Equal, new Literal(LiteralKind.String, catalogName)));
			}
			if (schemaName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("SchemaName"), ComparisonOp.Equal, new Literal(LiteralKind.String, schemaName)));
			}
			if (functionName != null)
			{
				conditions.Add(new Comparison(new ColumnRef("FunctionName"), ComparisonOp.Equal, new Literal(LiteralKind.String, functionName)));
			}
			command.nP(ConditionFactory.L(conditions, LogicalOperator.And));
			QueryExecutor result = new QueryExecutor(new SqlParser(command), new ParameterSet());
			return result;
		}

		/// <summary>
		/// Each call wraps the template built in the constructor in a new SqlParser.
		/// </summary>
		public SqlParser GetProcedureCommand()
		{
			SqlParser result = new SqlParser(procedureParameterizedQuery);
			return result;
		}

		/// <summary>
		/// Returns an empty array for an empty reader and checks cache expiry only on the first
		/// row.
		/// </summary>
		public ProcedureColumnRecord[] ReadProcedureColumns(DataReader reader)
		{
			ProcedureColumnRecordList records = new ProcedureColumnRecordList();
			ColumnNameMapper mapper = new ColumnNameMapper();
			bool flag = true;
			while (reader.aV())
			{
				if (flag)
				{
					CheckCacheExpiry(reader.RV(16, 6));
					flag = false;
				}
				// Null cells fall back to defaults: 0 for ordinal, paramType and scale, 16 for
				// dataType, 255 for columnSize and precision, true for isNullable, false for
				// isRequired, and null for the strings.
				int ordinal = ReadInt(reader, 0, 0);
				string id = ReadString(reader, 1, null);
				string catalogName = ReadString(reader, 2, null);
				string schemaName = ReadString(reader, 3, null);
				string functionName = ReadString(reader, 4, null);
				string parameterName = ReadString(reader, 5, null);
				int paramType = ReadInt(reader, 6, 0);
				int dataType = ReadInt(reader, 7, 16);
				int columnSize = ReadInt(reader, 8, 255);
				int precision = ReadInt(reader, 9, 255);
				int scale = ReadInt(reader, 10, 0);
				bool isNullable = ReadBool(reader, 11, true);
				bool isRequired = ReadBool(reader, 12, false);
				string dataTypeName = ReadString(reader, 13, null);
				string description = ReadString(reader, 14, null);
				string extraInfo = ReadString(reader, 15, null);
				records.b(new ProcedureColumnRecord(ordinal, id, catalogName, schemaName, functionName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, mapper.L(extraInfo)));
			}
			ProcedureColumnRecord[] result = records.Q();
			return result;
		}
	}
}
