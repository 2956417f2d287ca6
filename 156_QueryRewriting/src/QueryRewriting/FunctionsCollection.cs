/*
 * Describes the 20-column layout of the function-parameter metadata table, builds the commands
 * that query it and store it, and reads result rows into ProcedureParameterInfo objects.
 * Construction follows the same order as the other collections: Initialize first, then the
 * definitions, then the select, list and parameterised write commands that all depend on the
 * stored session. GetFunctions binds its filter values as parameters, GetFunctionList embeds them
 * as literals, and ReadFunctions expects rows in the order of the FunctionsCommand select list.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// Sealed, and its commands are private, unlike ColumnsCollection, whose fields a subclass
	/// replaces.
	/// </summary>
	internal sealed class FunctionsCollection : SchemaCollection
	{
		public FunctionsCollection(SelectQuery session)
		{
			// Capacity 20 equals the number of definitions added below.
			base.Initialize(session, 20);
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Index", "INTEGER", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Ordinal", "INTEGER", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Id", "VARCHAR", "2000"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("FunctionName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("ParamType", "INTEGER", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("DataType", "INTEGER", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("ColumnSize", "INTEGER", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Precision", "INTEGER", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Scale", "INTEGER", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsNullable", "BIT", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("IsRequired", "BIT", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Description", "TEXT", "5000"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Version", "VARCHAR", "50"));
			this.ColumnDefinitions.Add(base.CreateColumnDefinition("Edition", "VARCHAR", "50"));
			// Selects 17 columns ordered ascending by Index. Version and Edition are left out of
			// this list, so position 16 is CreateTime, which ReadFunctions checks for expiry.
			this.FunctionsCommand = base.BuildSchemaCommand(new string[]
			{
				"Ordinal",
				"Id",
				"CatalogName",
				"SchemaName",
				"FunctionName",
				"ParameterName",
				"ParamType",
				"DataType",
				"ColumnSize",
				"Precision",
				"Scale",
				"IsNullable",
				"IsRequired",
				"DataTypeName",
				"Description",
				"ExtraInfo",
				"CreateTime"
			}, null, null, new string[]
			{
				"Index"
			});
			this.ListCommand = base.BuildFilterSelector(null, null);
			// Covers all 20 defined columns. Index through CreateTime take @p0 to @p17, so @p0
			// binds Index, and Version and Edition are fixed to the metadata strings.
			this.FunctionsQuery = base.BuildParameterCommand(new string[]
			{
				"Index",
				"Ordinal",
				"Id",
				"CatalogName",
				"SchemaName",
				"FunctionName",
				"ParameterName",
				"ParamType",
				"DataType",
				"ColumnSize",
				"Precision",
				"Scale",
				"IsNullable",
				"IsRequired",
				"DataTypeName",
				"Description",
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
				this.VersionText,
				this.EditionText
			});
		}

		public QueryExecution GetFunctions(string catalog, string schema, string function)
		{
			SelectNode select = new SelectNode(null);
			select.iM(this.FunctionsCommand.Tv());
			select.ix(this.FunctionsCommand.Th());
			BindParameterList parameters = new BindParameterList();
			ResultList<PredicateNode> filters = new ResultList<PredicateNode>();
			bool hasCatalog = catalog != null;
			if (hasCatalog)
			{
				filters.Add(new BinaryExpression(new ColumnReference("CatalogName"), ConditionOperator.Equal, new VariableExpression("@CatalogName")));
				parameters.Add(new BindParameter("CatalogName", catalog));
			}
			bool hasSchema = schema != null;
			if (hasSchema)
			{
				filters.Add(new BinaryExpression(new ColumnReference("SchemaName"), ConditionOperator.Equal, new VariableExpression("@SchemaName")));
				parameters.Add(new BindParameter("SchemaName", schema));
			}
			bool hasFunction = function != null;
			if (hasFunction)
			{
				filters.Add(new BinaryExpression(new ColumnReference("FunctionName"), ConditionOperator.Equal, new VariableExpression("@FunctionName")));
				parameters.Add(new BindParameter("FunctionName", function));
			}
			bool hasFilters = filters.ra() > 0;
			if (hasFilters)
			{
				select.iw(NameNormalizer.E(filters, LogicalOperator.And));
			}
			select.vo(this.FunctionsCommand.Lg());
			QueryExecution result = new QueryExecution(new ICommandText(select), base.BuildParameters(select, parameters));
			return result;
		}

		/// <summary>
		/// Filters are string literals and the returned parameter list is empty. The ListCommand
		/// entry is always the first filter, so the AND combination is applied even with all
		/// arguments null.
		/// </summary>
		public QueryExecution GetFunctionList(string catalog, string schema, string function)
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
			bool hasFunction = function != null;
			if (hasFunction)
			{
				filters.Add(new BinaryExpression(new ColumnReference("FunctionName"), ConditionOperator.Equal, new VariableExpression(ValueKind.String, function)));
			}
			selector.iw(NameNormalizer.E(filters, LogicalOperator.And));
			QueryExecution result = new QueryExecution(new ICommandText(selector), new BindParameterList());
			return result;
		}

		public ICommandText BuildQuery()
		{
			ICommandText result = new ICommandText(this.FunctionsQuery);
			return result;
		}

		/// <summary>
		/// Reads every remaining row through the Read helpers, so a null or DBNull falls back to a
		/// per-field default instead of throwing. For example, a row whose ColumnSize and Precision
		/// are DBNull yields 255 for both, a missing IsNullable yields true and a missing
		/// IsRequired yields false.
		/// </summary>
		public ProcedureParameterInfo[] ReadFunctions(IItemCollection items)
		{
			ParameterList parameters = new ParameterList();
			ValueConverter converter = new ValueConverter();
			bool isFirstRow = true;
			while (items.IsReadOnly())
			{
				bool checkExpiry = isFirstRow;
				if (checkExpiry)
				{
					// Expiry is judged only from the first row's CreateTime at position 16.
					base.ValidateNotExpired(items.GetItemPair(16, 6));
					isFirstRow = false;
				}
				int ordinal = base.ReadInt(items, 0, 0);
				string id = base.ReadString(items, 1, null);
				string catalog = base.ReadString(items, 2, null);
				string schema = base.ReadString(items, 3, null);
				string function = base.ReadString(items, 4, null);
				string parameterName = base.ReadString(items, 5, null);
				int paramType = base.ReadInt(items, 6, 0);
				int dataType = base.ReadInt(items, 7, 16);
				int columnSize = base.ReadInt(items, 8, 255);
				int precision = base.ReadInt(items, 9, 255);
				int scale = base.ReadInt(items, 10, 0);
				bool isNullable = base.ReadBool(items, 11, true);
				bool isRequired = base.ReadBool(items, 12, false);
				string dataTypeName = base.ReadString(items, 13, null);
				string description = base.ReadString(items, 14, null);
				string extraInfo = base.ReadString(items, 15, null);
				// Here the constructor order matches the read order, ending with the converted
				// ExtraInfo.
				parameters.b(new ProcedureParameterInfo(ordinal, id, catalog, schema, function, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, converter.k(extraInfo)));
			}
			return parameters.Sort();
		}

		private SelectNode FunctionsCommand;

		private SimpleSelect ListCommand;

		private UpdateQuery FunctionsQuery;
	}
}
