/*
 * Shared base for the metadata schema classes: it holds the connection, the column definitions,
 * the product version and edition and a cache timeout, and supplies builders for select, filter
 * and parameterized commands plus typed readers with defaults. Subclass constructors must call
 * Initialize before anything else, because every builder reads Connection and the definitions list
 * is created there. Readers call CheckCacheExpiry on their first row, and query methods pair named
 * placeholders with values through BuildParameters and CollectMatchingParameters.
 */
using System;

namespace BigQueryConnector
{
	internal abstract class MetadataSchemaBase
	{
		/// <summary>
		/// Read once per instance in the constructor and used both as fixed values in parameterized
		/// queries and in DataTable rows.
		/// </summary>
		protected internal readonly string ProductVersion;

		protected internal readonly string ProductEdition;

		protected internal DatasetReference Connection;

		protected internal ExpressionList<ColumnDefinition> ColumnDefinitions;

		protected internal FilterCommand QueryCommand;

		protected internal SchemaQuery SchemaQuery;

		/// <summary>
		/// Zero or negative turns off CheckCacheExpiry; it stays 0 until SetCacheTimeout is called.
		/// </summary>
		protected internal long CacheTimeoutTicks;

		protected internal MetadataSchemaBase()
		{
			ProductVersion = ProviderSettings2.GetProductInfo("Version");
			ProductEdition = ProviderSettings2.GetProductInfo("Edition");
		}

		public void SetCacheTimeout(long timeout)
		{
			CacheTimeoutTicks = timeout;
		}

		public DatasetReference GetConnection()
		{
			DatasetReference result = Connection;
			return result;
		}

		public QueryExecutor CreateSchemaReader()
		{
			QueryExecutor result = new QueryExecutor(new SqlParser(SchemaQuery), new ParameterSet());
			return result;
		}

		public QueryExecutor CreateQueryReader()
		{
			QueryExecutor result = new QueryExecutor(new SqlParser(QueryCommand), new ParameterSet());
			return result;
		}

		/// <summary>
		/// Selects each name as a column reference, then optionally adds AND-ed equality filters
		/// and an ascending ORDER BY. filterValues must have at least as many entries as
		/// filterNames. A string value becomes a string literal, a ConditionOperand is used as is,
		/// and anything else, including null, is skipped; for example names {"SchemaName", "X"}
		/// with values {"s", 5} yield only SchemaName = 's'.
		/// </summary>
		protected internal QueryList BuildSchemaQuery(string[] columnNames, string[] filterNames, object[] filterValues, string[] orderByNames)
		{
			QueryList result = new QueryList(null);
			result.nK(Connection);
			ExpressionList<ColumnExpr> columns = new ExpressionList<ColumnExpr>(columnNames.Length);
			for (int i = 0; i < columnNames.Length; i++)
			{
				columns.Add(new ColumnRef(columnNames[i]));
			}
			result.nR(columns);
			if (filterNames != null && filterNames.Length > 0)
			{
				ConditionBatch<Condition> conditions = new ConditionBatch<Condition>();
				for (int j = 0; j < filterNames.Length; j++)
				{
					object obj = filterValues[j];
					if (obj is string)
					{
						conditions.Add(new Comparison(new ColumnRef(filterNames[j]), ComparisonOp.Equal, new Literal(LiteralKind.String, (string)obj)));
					}
					else
					{
						if (!(obj is ConditionOperand))
						{
							continue;
						}
						conditions.Add(new Comparison(new ColumnRef(filterNames[j]), ComparisonOp.Equal, (ConditionOperand)obj));
					}
				}
				// If every value was skipped, the empty batch is still passed to
				// ConditionFactory.L.
				result.nP(ConditionFactory.L(conditions, LogicalOperator.And));
			}
			if (orderByNames != null && orderByNames.Length > 0)
			{
				ExpressionList<OrderByItem> orderBy = new ExpressionList<OrderByItem>();
				for (int k = 0; k < orderByNames.Length; k++)
				{
					orderBy.Add(new OrderByItem(new ColumnRef(orderByNames[k]), SortDirection.Ascending, false, false));
				}
				result.nd(orderBy);
			}
			QueryList result2 = result;
			return result2;
		}

		/// <summary>
		/// Same filter rules as BuildSchemaQuery, without a select list or ordering; with null or
		/// empty names the command carries only the connection.
		/// </summary>
		protected internal FilterCommand BuildFilterCommand(string[] filterNames, object[] filterValues)
		{
			FilterCommand command = new FilterCommand(null);
			command.nK(Connection);
			if (filterNames != null && filterNames.Length > 0)
			{
				ConditionBatch<Condition> conditions = new ConditionBatch<Condition>();
				for (int i = 0; i < filterNames.Length; i++)
				{
					object obj = filterValues[i];
					if (obj is string)
					{
						conditions.Add(new Comparison(new ColumnRef(filterNames[i]), ComparisonOp.Equal, new Literal(LiteralKind.String, (string)obj)));
					}
					else
					{
						if (!(obj is ConditionOperand))
						{
							continue;
						}
						conditions.Add(new Comparison(new ColumnRef(filterNames[i]), ComparisonOp.Equal, (ConditionOperand)obj));
					}
				}
				command.nP(ConditionFactory.L(conditions, LogicalOperator.And));
			}
			FilterCommand result = command;
			return result;
		}

		protected internal ParameterizedQuery BuildParameterizedQuery(string[] columnNames, object[] values)
		{
			ParameterizedQuery query = new ParameterizedQuery(null);
			query.nK(Connection);
			ExpressionList<ColumnExpr> columns = new ExpressionList<ColumnExpr>(columnNames.Length);
			for (int i = 0; i < columnNames.Length; i++)
			{
				object obj = values[i];
				if (obj == null)
				{
					columns.Add(new ColumnRef(columnNames[i], new Literal(LiteralData.v())));
				}
				else if (obj is string)
				{
					columns.Add(new ColumnRef(columnNames[i], new Literal(LiteralKind.String, (string)obj)));
				}
				else if (obj is Literal)
				{
					columns.Add(new ColumnRef(columnNames[i], (Literal)obj));
				}
			}
			query.nR(columns);
			ParameterizedQuery result = query;
			return result;
		}

		protected internal ColumnDefinition CreateColumnDefinition(string name, string typeName, string size)
		{
			ColumnDefinition definition = new ColumnDefinition();
			definition.p = name;
			definition.g = typeName;
			definition.o = size;
			ColumnDefinition result = definition;
			return result;
		}

		/// <summary>
		/// Null and DBNull fall back to defaultValue, as in ReadBool and ReadInt.
		/// </summary>
		protected internal string ReadString(DataReader reader, int index, string defaultValue)
		{
			object value = reader.RV(index, 16);
			string text = (value == DBNull.Value) ? null : (string)value;
			string result;
			if (text == null)
			{
				result = defaultValue;
			}
			else
			{
				result = text;
			}
			return result;
		}

		protected internal bool ReadBool(DataReader reader, int index, bool defaultValue)
		{
			object obj = reader.RV(index, 3);
			bool result;
			if (obj == null || obj == DBNull.Value)
			{
				result = defaultValue;
			}
			else
			{
				result = (bool)obj;
			}
			return result;
		}

		protected internal int ReadInt(DataReader reader, int index, int defaultValue)
		{
			object obj = reader.RV(index, 11);
			int result;
			if (obj == null || obj == DBNull.Value)
			{
				result = defaultValue;
			}
			else
			{
				result = (int)obj;
			}
			return result;
		}

		/// <summary>
		/// Throws CacheExpiredException when the value's jv() stamp plus CacheTimeoutTicks is
		/// earlier than CacheableResult.c().jv(). For example, stamp 1000 with timeout 500 against
		/// 1600 gives 1500 &lt; 1600 and throws, while against 1400 it does not. Values that are
		/// not CacheableResult, and any timeout of zero or less, skip the check.
		/// </summary>
		protected internal void CheckCacheExpiry(object value)
		{
			if (CacheTimeoutTicks <= 0L)
			{
				return;
			}
			if (value is CacheableResult)
			{
				long now = CacheableResult.c().jv();
				if (((CacheableResult)value).jv() + CacheTimeoutTicks < now)
				{
					throw new CacheExpiredException("DbMetadataStorage", "Cache is expired.");
				}
			}
		}

		/// <summary>
		/// Returns an empty set when source or its iM() is null; otherwise keeps, in the order the
		/// condition tree is walked, only the supplied parameters that some placeholder refers to.
		/// </summary>
		protected internal ParameterSet BuildParameters(CommandSource source, ParameterSet parameters)
		{
			ParameterSet result;
			if (source == null || source.iM() == null)
			{
				result = new ParameterSet(0);
			}
			else
			{
				ParameterSet matched = new ParameterSet();
				CollectMatchingParameters(source.iM(), parameters, matched);
				result = matched;
			}
			return result;
		}

		protected internal void CollectMatchingParameters(ConditionOperand operand, ParameterSet parameters, ParameterSet matched)
		{
			if (operand is CompositeCondition)
			{
				CompositeCondition composite = (CompositeCondition)(object)operand;
				CollectMatchingParameters(composite.N(), parameters, matched);
				CollectMatchingParameters(composite.E(), parameters, matched);
				return;
			}
			if (!(operand is Comparison))
			{
				return;
			}
			Comparison comparison = (Comparison)(object)operand;
			if (comparison.N() is Literal)
			{
				Literal literal = (Literal)(object)comparison.N();
				string text = literal.p();
				text = (StringUtils.bJ(text) ? text : ((text[0] == '@') ? StringHelper.m(text, 1) : text));
				for (int i = 0; i < parameters.t(); i++)
				{
					if (StringUtils.BY(text, parameters.D(i).L()))
					{
						matched.Add(parameters.D(i));
						break;
					}
				}
			}
			else
			{
				if (!(comparison.N() is CompositeSource))
				{
					return;
				}
				ConditionOperand[] array = ((CompositeSource)(object)comparison.N()).X();
				for (int j = 0; j < array.Length; j++)
				{
					ConditionOperand item = array[j];
					if (!(item is Literal))
					{
						continue;
					}
					Literal itemLiteral = (Literal)(object)item;
					string name = itemLiteral.p();
					name = (StringUtils.bJ(name) ? name : ((name[0] == '@') ? StringHelper.m(name, 1) : name));
					for (int k = 0; k < parameters.t(); k++)
					{
						if (StringUtils.BY(name, parameters.D(k).L()))
						{
							matched.Add(parameters.D(k));
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets Connection before building the default SchemaQuery and QueryCommand, which both use
		/// it; SchemaQuery receives the newly created, still empty ColumnDefinitions list.
		/// </summary>
		protected void Initialize(DatasetReference connection, int columnCount)
		{
			Connection = connection;
			ColumnDefinitions = new ExpressionList<ColumnDefinition>(columnCount);
			SchemaQuery = CreateDefaultSchemaQuery();
			QueryCommand = CreateDefaultFilterCommand();
		}

		private SchemaQuery CreateDefaultSchemaQuery()
		{
			SchemaQuery query = new SchemaQuery(null);
			query.nK(Connection);
			query.y(ColumnDefinitions);
			SchemaQuery result = query;
			return result;
		}

		private FilterCommand CreateDefaultFilterCommand()
		{
			FilterCommand command = new FilterCommand(null);
			command.nK(Connection);
			FilterCommand result = command;
			return result;
		}
	}
}
