/*
 * Base for the metadata collections. It stores the session, the table's column definitions and a
 * maximum cache age, and offers helpers that build select, filtered-list and parameterised write
 * commands on that session. Subclass constructors must call Initialize before adding definitions
 * or building commands, since every builder reads the session it stores. On the read side, the
 * Read helpers supply defaults for missing values, ValidateNotExpired rejects stale cached rows,
 * and BuildParameters trims a bind parameter list down to the names a query's filter uses.
 */
using System;

namespace QueryRewriting
{
	internal abstract class SchemaCollection
	{
		/// <summary>
		/// Version and Edition are read from driver metadata once per instance. They end up as
		/// fixed values in each subclass's write command and in ToDataTable rows.
		/// </summary>
		protected internal SchemaCollection()
		{
			this.VersionText = DriverMetadata.GetAttributeValue("Version");
			this.EditionText = DriverMetadata.GetAttributeValue("Edition");
		}

		/// <summary>
		/// Zero or a negative value turns off the check in ValidateNotExpired. MaxAge starts at 0,
		/// so no check happens until this is called with a positive value.
		/// </summary>
		public void SetMaxAge(long maxAge)
		{
			this.MaxAge = maxAge;
		}

		public SelectQuery GetSession()
		{
			return this.Session;
		}

		/// <summary>
		/// Both this and BuildSelectorQuery wrap commands made in Initialize, with empty parameter
		/// lists; before Initialize those fields are still null.
		/// </summary>
		public QueryExecution BuildListQuery()
		{
			QueryExecution result = new QueryExecution(new ICommandText(this.DatasetCommand), new BindParameterList());
			return result;
		}

		public QueryExecution BuildSelectorQuery()
		{
			QueryExecution result = new QueryExecution(new ICommandText(this.SelectorCommand), new BindParameterList());
			return result;
		}

		/// <summary>
		/// Builds a select over the given column names on the stored session. Filters pair
		/// filterColumns[i] with filterValues[i], so filterValues needs at least as many entries. A
		/// string becomes a literal, an Expression is used as is, and any other value, including
		/// null, is skipped. Every sort column is ascending; for { "Index" } rows are ordered by
		/// Index.
		/// </summary>
		protected internal SelectNode BuildSchemaCommand(string[] columns, string[] filterColumns, object[] filterValues, string[] sortColumns)
		{
			SelectNode select = new SelectNode(null);
			select.iM(this.Session);
			ExpressionList<Expression2> columnList = new ExpressionList<Expression2>(columns.Length);
			for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
			{
				columnList.Add(new ColumnReference(columns[columnIndex]));
			}
			select.ix(columnList);
			bool hasFilters = filterColumns != null && filterColumns.Length > 0;
			if (hasFilters)
			{
				ResultList<PredicateNode> filters = new ResultList<PredicateNode>();
				for (int filterIndex = 0; filterIndex < filterColumns.Length; filterIndex++)
				{
					object value = filterValues[filterIndex];
					bool isString = value is string;
					if (isString)
					{
						filters.Add(new BinaryExpression(new ColumnReference(filterColumns[filterIndex]), ConditionOperator.Equal, new VariableExpression(ValueKind.String, (string)value)));
					}
					else
					{
						bool isExpression = value is Expression;
						if (isExpression)
						{
							filters.Add(new BinaryExpression(new ColumnReference(filterColumns[filterIndex]), ConditionOperator.Equal, (Expression)value));
						}
					}
				}
				select.iw(NameNormalizer.E(filters, LogicalOperator.And));
			}
			bool hasSort = sortColumns != null && sortColumns.Length > 0;
			if (hasSort)
			{
				ExpressionList<OrderItem> sortList = new ExpressionList<OrderItem>();
				for (int sortIndex = 0; sortIndex < sortColumns.Length; sortIndex++)
				{
					sortList.Add(new OrderItem(new ColumnReference(sortColumns[sortIndex]), SortDirection.Ascending, false, false));
				}
				select.vo(sortList);
			}
			return select;
		}

		/// <summary>
		/// Applies the same filter rules as BuildSchemaCommand, but on a SimpleSelect with no
		/// column list or sort.
		/// </summary>
		protected internal SimpleSelect BuildFilterSelector(string[] filterColumns, object[] filterValues)
		{
			SimpleSelect selector = new SimpleSelect(null);
			selector.iM(this.Session);
			bool hasFilters = filterColumns != null && filterColumns.Length > 0;
			if (hasFilters)
			{
				ResultList<PredicateNode> filters = new ResultList<PredicateNode>();
				for (int filterIndex = 0; filterIndex < filterColumns.Length; filterIndex++)
				{
					object value = filterValues[filterIndex];
					bool isString = value is string;
					if (isString)
					{
						filters.Add(new BinaryExpression(new ColumnReference(filterColumns[filterIndex]), ConditionOperator.Equal, new VariableExpression(ValueKind.String, (string)value)));
					}
					else
					{
						bool isExpression = value is Expression;
						if (isExpression)
						{
							filters.Add(new BinaryExpression(new ColumnReference(filterColumns[filterIndex]), ConditionOperator.Equal, (Expression)value));
						}
					}
				}
				selector.iw(NameNormalizer.E(filters, LogicalOperator.And));
			}
			return selector;
		}

		protected internal UpdateQuery BuildParameterCommand(string[] columns, object[] values)
		{
			UpdateQuery update = new UpdateQuery(null);
			update.iM(this.Session);
			ExpressionList<Expression2> assignments = new ExpressionList<Expression2>(columns.Length);
			for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
			{
				object value = values[columnIndex];
				bool isNull = value == null;
				if (isNull)
				{
					assignments.Add(new ColumnReference(columns[columnIndex], new VariableExpression(SqlValue.F())));
				}
				else
				{
					bool isString = value is string;
					if (isString)
					{
						assignments.Add(new ColumnReference(columns[columnIndex], new VariableExpression(ValueKind.String, (string)value)));
					}
					else
					{
						bool isVariable = value is VariableExpression;
						if (isVariable)
						{
							assignments.Add(new ColumnReference(columns[columnIndex], (VariableExpression)value));
						}
					}
				}
			}
			update.ix(assignments);
			return update;
		}

		protected internal ColumnDefinition CreateColumnDefinition(string name, string typeName, string size)
		{
			ColumnDefinition result = new ColumnDefinition
			{
				D = name,
				g = typeName,
				M = size
			};
			return result;
		}

		/// <summary>
		/// Returns the default for null or DBNull, as ReadBool and ReadInt do.
		/// </summary>
		protected internal string ReadString(IItemCollection items, int column, string defaultValue)
		{
			object value = items.GetItemPair(column, 16);
			// DBNull is mapped to null first so that it falls through to the default; any other
			// non-string value throws on the cast.
			string text = (value == DBNull.Value) ? null : (string)value;
			bool isMissing = text == null;
			string result;
			if (isMissing)
			{
				result = defaultValue;
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// A present value that is not a bool throws InvalidCastException on the cast; no
		/// conversion is attempted.
		/// </summary>
		protected internal bool ReadBool(IItemCollection items, int column, bool defaultValue)
		{
			object value = items.GetItemPair(column, 3);
			bool isMissing = value == null || value == DBNull.Value;
			bool result;
			if (isMissing)
			{
				result = defaultValue;
			}
			else
			{
				result = (bool)value;
			}
			return result;
		}

		/// <summary>
		/// A boxed long or short is not unboxed to int, so it throws InvalidCastException rather
		/// than converting.
		/// </summary>
		protected internal int ReadInt(IItemCollection items, int column, int defaultValue)
		{
			object value = items.GetItemPair(column, 11);
			bool isMissing = value == null || value == DBNull.Value;
			int result;
			if (isMissing)
			{
				result = defaultValue;
			}
			else
			{
				result = (int)value;
			}
			return result;
		}

		/// <summary>
		/// With MaxAge 0 or less, or a createTime that is not a DateValue (for example DBNull),
		/// nothing happens. Otherwise suppose createTime's ca value is 1000, MaxAge is 500 and the
		/// value read into now is 1600. Then 1000 + 500 is below 1600, and a CacheExpired driver
		/// exception is thrown. With now at 1500 the row still passes, because the comparison
		/// includes equality.
		/// </summary>
		protected internal void ValidateNotExpired(object createTime)
		{
			bool noLimit = this.MaxAge <= 0L;
			if (!noLimit)
			{
				bool isNotDate = !(createTime is DateValue);
				if (!isNotDate)
				{
					long now = DateValue.c().ca();
					bool isFresh = ((DateValue)createTime).ca() + this.MaxAge >= now;
					if (!isFresh)
					{
						throw DriverErrorChecks.CreateDriverException2(new EvdeFen.Sql.ErrorRecord(ErrorCode.CacheExpired, "Cache is expired"));
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty list when the query, or the expression its Tf returns, is null.
		/// Otherwise it copies only the parameters referenced in that expression into a new list,
		/// in the order they are found.
		/// </summary>
		protected internal BindParameterList BuildParameters(QueryNode query, BindParameterList available)
		{
			bool hasNoWhere = query == null || query.Tf() == null;
			BindParameterList result;
			if (hasNoWhere)
			{
				result = new BindParameterList(0);
			}
			else
			{
				BindParameterList matched = new BindParameterList();
				this.CollectMatchingParameters(query.Tf(), available, matched);
				result = matched;
			}
			return result;
		}

		/// <summary>
		/// Walks the expression recursively: LogicalCondition nodes recurse into both sides. A
		/// BinaryExpression contributes a match for its N operand when that operand is a
		/// VariableExpression, or for each VariableExpression inside an ArgumentHolder operand.
		/// Other expression kinds add nothing, and a variable used twice adds its parameter twice.
		/// </summary>
		protected internal void CollectMatchingParameters(Expression expression, BindParameterList available, BindParameterList matched)
		{
			bool isCondition = expression is LogicalCondition;
			if (isCondition)
			{
				LogicalCondition condition = (LogicalCondition)expression;
				Expression left = condition.GetLeft();
				this.CollectMatchingParameters(left, available, matched);
				Expression right = condition.GetRight();
				this.CollectMatchingParameters(right, available, matched);
			}
			else
			{
				bool isComparison = expression is BinaryExpression;
				if (isComparison)
				{
					BinaryExpression comparison = (BinaryExpression)expression;
					bool isVariable = comparison.N() is VariableExpression;
					if (isVariable)
					{
						VariableExpression variable = (VariableExpression)comparison.N();
						string name = variable.GetName();
						// Unless CZ holds for the name, a name starting with '@' goes through
						// StringHelper.N(name, 1) before comparison, because parameters such as
						// SchemaName are registered without the '@' that placeholders like
						// @SchemaName carry.
						name = (StringUtil2.CZ(name) ? name : ((name[0] == '@') ? StringHelper.N(name, 1) : name));
						// Only the first matching parameter is added; the break stops the scan.
						for (int parameterIndex = 0; parameterIndex < available.l(); parameterIndex++)
						{
							bool matches = StringUtil2.uQ(name, available.t(parameterIndex).GetName());
							if (matches)
							{
								matched.Add(available.t(parameterIndex));
								break;
							}
						}
					}
					else
					{
						bool isArguments = comparison.N() is ArgumentHolder;
						if (isArguments)
						{
							Expression[] arguments = ((ArgumentHolder)comparison.N()).X();
							for (int argumentIndex = 0; argumentIndex < arguments.Length; argumentIndex++)
							{
								Expression argument = arguments[argumentIndex];
								bool isArgumentVariable = argument is VariableExpression;
								if (isArgumentVariable)
								{
									VariableExpression argumentVariable = (VariableExpression)argument;
									string argumentName = argumentVariable.GetName();
									argumentName = (StringUtil2.CZ(argumentName) ? argumentName : ((argumentName[0] == '@') ? StringHelper.N(argumentName, 1) : argumentName));
									for (int parameterIndex = 0; parameterIndex < available.l(); parameterIndex++)
									{
										bool matches = StringUtil2.uQ(argumentName, available.t(parameterIndex).GetName());
										if (matches)
										{
											matched.Add(available.t(parameterIndex));
											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Order matters: Session and ColumnDefinitions are set before the two command builders,
		/// which read them.
		/// </summary>
		protected void Initialize(SelectQuery session, int capacity)
		{
			this.Session = session;
			this.ColumnDefinitions = new ExpressionList<ColumnDefinition>(capacity);
			this.DatasetCommand = this.CreateDatasetCommand();
			this.SelectorCommand = this.CreateSelectorCommand();
		}

		private AliasDeclaration CreateDatasetCommand()
		{
			AliasDeclaration command = new AliasDeclaration(null);
			command.iM(this.Session);
			command.A(this.ColumnDefinitions);
			return command;
		}

		private SimpleSelect CreateSelectorCommand()
		{
			SimpleSelect result = new SimpleSelect(null);
			result.iM(this.Session);
			return result;
		}

		protected internal readonly string VersionText;

		protected internal readonly string EditionText;

		protected internal SelectQuery Session;

		/// <summary>
		/// Filled by each subclass constructor right after Initialize; its count fixes the number
		/// of DataTable columns in ToDataTable.
		/// </summary>
		protected internal ExpressionList<ColumnDefinition> ColumnDefinitions;

		protected internal SimpleSelect SelectorCommand;

		protected internal AliasDeclaration DatasetCommand;

		protected internal long MaxAge;
	}
}
