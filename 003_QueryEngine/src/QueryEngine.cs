/*
 * Evaluates the computed and constant columns of a select query against result rows, and wraps
 * readers so those columns can be read back. DelegatingSource passes most calls to an inner
 * execution context. In CreateWriter, when query.B() is set, it first rewrites function aliases
 * through ExpressionRewriter, then groups the reader's columns into per-table descriptor maps,
 * hands them to a TableResolver and wraps the reader. TableResolver walks the select list: each
 * function or binary expression becomes a FunctionCall and each constant becomes a stored value,
 * both keyed by the upper-cased alias. FunctionCall resolves and checks its definition once, then
 * for each row evaluates its arguments recursively and invokes the definition with them.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// A reader state with no data: it reports no rows, never reports being at the end, refuses
	/// every move and gives row 0.
	/// </summary>
	internal class EmptyState : CachedReaderBase
	{
		public EmptyState() : base()
		{
		}

		public override bool HasRows()
		{
			bool flag = false;
			return flag;
		}

		public override bool IsAtEnd()
		{
			bool flag = false;
			return flag;
		}

		/// <summary>
		/// Every index is rejected, including 0, so callers must not rely on positioning
		/// succeeding.
		/// </summary>
		public override bool MoveToIndex(int index)
		{
			bool flag = false;
			return flag;
		}

		public override int GetRow()
		{
			int num = 0;
			return num;
		}

		/// <summary>
		/// A fresh instance is created and the base class copies its shared state into it, so the
		/// clone carries the same base fields as this one.
		/// </summary>
		public override CachedReaderBase Clone()
		{
			EmptyState state = new EmptyState();
			base.CopyTo(state);
			return state;
		}

		/// <summary>
		/// Does nothing, so whatever completion is passed is never notified by this state.
		/// </summary>
		public override void Accept(ICompletable completion)
		{
		}
	}

	internal partial class ExprNode
	{
		protected internal object Value;

		private ColumnInfo column;

		private ExprNode.Dx details;

		private ResultList<ExprNode> children;

		internal ExprNode() : base()
		{
			this.children = new ResultList<ExprNode>();
		}

		/// <summary>
		/// The count and index lookup both delegate to the children list, so index ranges follow
		/// that list's rules.
		/// </summary>
		public virtual int GetChildCount()
		{
			int result = this.children.h();
			return result;
		}

		public virtual ExprNode GetChild(int index)
		{
			ExprNode result = this.children.Ru(index);
			return result;
		}

		public virtual void AddChild(ExprNode child)
		{
			this.children.Add(child);
		}

		/// <summary>
		/// Builds a new node and copies every field into it by assignment; the children collection
		/// is taken over rather than rebuilt, so nested nodes are not duplicated.
		/// </summary>
		public virtual ExprNode Duplicate()
		{
			ExprNode node = new ExprNode();
			node.CopyFrom(this);
			ExprNode result = node;
			return result;
		}

		protected internal void CopyFrom(ExprNode other)
		{
			this.Value = other.Value;
			this.column = other.column;
			this.details = other.details;
			this.Value = other.Value;
			this.children = other.children;
		}
	}

	/// <summary>
	/// Base for binders that map a table reference to an argument index and then build the node for
	/// that index; subclasses supply both steps.
	/// </summary>
	internal abstract class ArgumentBinder
	{
		private ArgumentBinder.SplitOptions options;

		protected internal abstract int ResolveIndex(TableReference2 table);

		protected internal abstract ExprNode CreateNode(TableReference2 table, int index);

		public ArgumentBinder() : base()
		{
			this.options = new ArgumentBinder.SplitOptions();
		}

		/// <summary>
		/// Defaults: the separator is a period and its name is "PERIOD", empty parts are not
		/// allowed and no cache exists until one is assigned.
		/// </summary>
		private sealed class SplitOptions
		{
			public string SeparatorName;

			public string Separator;

			public bool AllowEmpty;

			public TypedHashtable<string, int> Cache;

			public SplitOptions()
			{
				this.SeparatorName = "PERIOD";
				this.Separator = ".";
				this.AllowEmpty = false;
				this.Cache = null;
			}
		}
	}

	/// <summary>
	/// One computed select-list column bound to a function definition; Evaluate computes its value
	/// for a given row.
	/// </summary>
	internal class FunctionCall : IEntityStore
	{
		private FunctionCall() : base()
		{
		}

		/// <summary>
		/// Order matters: configStore and call must be set before the definition is resolved, and
		/// Validate needs both the definition and call. If source is null, the name "Dummy" is used
		/// for the lookup. columnMap is assigned only after validation passes.
		/// </summary>
		public static FunctionCall Create(ConnectionBase connection, ValueConverter converter, ISqlExpression source, FunctionCall2 function, string tableName, DescriptorCollection columnMap, string policy)
		{
			FunctionCall call = new FunctionCall();
			call.connection = connection;
			call.converter = converter;
			call.configStore = connection.GetCustomFunctions();
			call.source = source;
			call.call = function;
			call.policy = policy;
			string sourceName = (source == null) ? "Dummy" : source.I();
			call.definition = FunctionRegistry.ResolveWithPolicy(call.configStore, sourceName, function.Name(), policy);
			call.tableName = tableName;
			call.Validate();
			call.columnMap = columnMap;
			return call;
		}

		/// <summary>
		/// Checks the argument count against the definition. GetFlags is the maximum, where -1
		/// means no upper limit, and GetArity is the minimum. Example: a maximum of 2 with 3
		/// arguments throws "accepts at most 2 arguments"; a minimum of 1 with 0 arguments throws
		/// "accepts at least 1 arguments".
		/// </summary>
		private void Validate()
		{
			// A policy or name that resolves to nothing fails here, before any row is evaluated.
			if (this.definition == null)
			{
				throw ErrorFactory.w("sql:function", "Unknown function: {0}", new object[]
				{
					this.call.Name()
				});
			}
			if (this.definition.GetFlags() != -1 && this.call.GetArguments().r() > this.definition.GetFlags())
			{
				throw new MetadataException("sql:function", string.Concat(new object[]
				{
					"Function '",
					this.call.Name(),
					"' accepts at most ",
					this.definition.GetFlags(),
					" arguments."
				}));
			}
			if (this.call.GetArguments().r() < this.definition.GetArity())
			{
				throw new MetadataException("sql:function", string.Concat(new object[]
				{
					"Function '",
					this.call.Name(),
					"' accepts at least ",
					this.definition.GetArity(),
					" arguments."
				}));
			}
		}

		public ConnectionBase GetContext()
		{
			ConnectionBase result = this.connection;
			return result;
		}

		public DescriptorCollection GetColumnMap()
		{
			DescriptorCollection result = this.columnMap;
			return result;
		}

		public ISqlExpression GetReference()
		{
			ISqlExpression result = this.source;
			return result;
		}

		public FunctionCall2 GetCall()
		{
			FunctionCall2 result = this.call;
			return result;
		}

		public IInvoker GetDefinition()
		{
			IInvoker result = this.definition;
			return result;
		}

		public object Evaluate(object row)
		{
			object obj = FunctionCall.EvaluateCall(this, row);
			return obj;
		}

		/// <summary>
		/// Returns -1 for any row that is not an IRowSet. The index found for a column is cached by
		/// column, so the first row seen fixes the index used for every later row evaluated by this
		/// call.
		/// </summary>
		private static int ResolveColumnIndex(TypedHashtable<NamedExpression, int> cache, object row, ISqlExpression source, NamedExpression column)
		{
			int num = -1;
			if (row is IRowSet)
			{
				// The column's table alias takes part in the search only when source.C() holds;
				// otherwise the search runs without a table alias.
				bool flag = source != null && source.C();
				if (!cache.ContainsKey(column))
				{
					DescriptorCollection collection = new DescriptorCollection(((IRowSet)row).GetColumns());
					string tableAlias = null;
					if (flag)
					{
						TableReference2 table = column.TableName();
						tableAlias = ((table == null) ? null : table.GetAlias());
					}
					string name = column.Name();
					string alias;
					// The column alias is matched only when the MatchColumnAliases setting is on,
					// which defaults to off.
					if (ConnectorRegistry.Settings.q(SettingKey.MatchColumnAliases, false))
					{
						alias = column.Alias();
					}
					else
					{
						alias = null;
					}
					num = collection.SearchIndex(tableAlias, name, alias);
					cache.Set(column, num);
				}
				else
				{
					num = cache.Get(column);
				}
			}
			return num;
		}

		/// <summary>
		/// Reads one column's value. A null row gives null. A parameter row is read by a derived
		/// name, an IRowSet by resolved index (null when no index is found), and any other row type
		/// gives null.
		/// </summary>
		private static object ReadColumnValue(TypedHashtable<NamedExpression, int> cache, object row, ISqlExpression source, NamedExpression column, DescriptorCollection columnMap)
		{
			object result;
			if (row == null)
			{
				result = null;
			}
			else
			{
				if (row is IRequestParameters)
				{
					IRequestParameters parameters = (IRequestParameters)row;
					// The alias is split on periods and only the last segment is kept, after
					// mapping it to an internal name when that is enabled.
					string text = column.Alias();
					string[] array = text.Split(new char[]
					{
						'.'
					});
					if (array.Length > 0)
					{
						text = FunctionCall.ResolveInternalName(array[array.Length - 1], columnMap);
						// A non-empty table name is prefixed to the name. Example with table
						// "Orders" and alias "t.Price": if HasFlag is true the name becomes
						// "Orders.Price" and is then lowercased to "orders.price"; if it is false
						// the name becomes "Orders_Price" with its case kept.
						if (column.TableNameText() != null && !column.TableNameText().Equals(""))
						{
							if (parameters.HasFlag())
							{
								text = string.Concat(new object[]
								{
									column.TableNameText(),
									'.',
									text
								});
							}
							else
							{
								text = column.TableNameText() + "_" + text;
							}
						}
						if (parameters.HasFlag())
						{
							text = text.ToLower();
						}
					}
					result = parameters.GetText(text);
				}
				else
				{
					if (row is IRowSet)
					{
						IRowSet rows = (IRowSet)row;
						try
						{
							int num = FunctionCall.ResolveColumnIndex(cache, rows, source, column);
							result = ((num > -1) ? rows.GetValue(num) : null);
						}
						catch (Exception exc)
						{
							throw new MetadataException("", ExceptionMapper.n(exc));
						}
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Turns one argument expression into a plain value for the invoker. The type checks run in
		/// the order below and the first one that matches decides the result; an unmatched argument
		/// gives null.
		/// </summary>
		private static object EvaluateArgument(object argument, FunctionCall call, object row, DescriptorCollection columnMap)
		{
			object result;
			if (argument is FunctionCall2)
			{
				// A nested function builds a new FunctionCall with the same connection, source,
				// column map and policy. That call is validated again and gets its own empty index
				// cache, and it is evaluated on the same row.
				result = FunctionCall.EvaluateCall(FunctionCall.Create(call.connection, call.converter, call.source, (FunctionCall2)argument, call.tableName, call.columnMap, call.policy), row);
			}
			else if (argument is NamedExpression)
			{
				// Column references need a row, so evaluating without one (a static evaluation)
				// throws.
				if (row == null)
				{
					throw new MetadataException("Formula", "This function is result dependent and cannot be evaluated statically.");
				}
				NamedExpression column = (NamedExpression)argument;
				ISqlExpression reference = call.GetReference();
				// The column is first resolved through the source query. The resolved form
				// replaces the original only when it maps to a real index in the row, or when the
				// row is a parameter set.
				if (reference != null)
				{
					NamedExpression resolved = reference.E(column.TableNameText(), column.Name());
					if (resolved != null)
					{
						if (FunctionCall.ResolveColumnIndex(call.indexCache, row, call.source, resolved) > -1 || row is IRequestParameters)
						{
							column = resolved;
						}
					}
				}
				result = FunctionCall.ReadColumnValue(call.indexCache, row, call.source, column, columnMap);
			}
			else if (argument is SqlToken)
			{
				result = ((SqlToken)argument).Text;
			}
			else if (argument is BinaryOperands)
			{
				BinaryOperands operands = (BinaryOperands)argument;
				SqlExpression left = operands.k();
				// Column and nested operands are evaluated first and then wrapped as literals, each
				// typed as string, bool or number.
				if (left is NamedExpression || left is BinaryOperands)
				{
					object obj = FunctionCall.EvaluateArgument(operands.k(), call, row, columnMap);
					if (obj == null)
					{
						left = new ColumnDefinition2(ParameterDirection2.Null, (string)null);
					}
					else
					{
						if (obj is string)
						{
							left = new ColumnDefinition2(ParameterDirection2.String, obj.ToString());
						}
						else
						{
							if (obj is bool)
							{
								left = new ColumnDefinition2(ParameterDirection2.Boolean, obj.ToString());
							}
							else
							{
								left = new ColumnDefinition2(ParameterDirection2.Number, obj.ToString());
							}
						}
					}
				}
				SqlExpression right = operands.U();
				if (right is NamedExpression || right is BinaryOperands)
				{
					object obj = FunctionCall.EvaluateArgument(operands.U(), call, row, columnMap);
					if (obj == null)
					{
						right = new ColumnDefinition2(ParameterDirection2.Null, (string)null);
					}
					else
					{
						if (obj is string)
						{
							right = new ColumnDefinition2(ParameterDirection2.String, obj.ToString());
						}
						else
						{
							if (obj is bool)
							{
								right = new ColumnDefinition2(ParameterDirection2.Boolean, obj.ToString());
							}
							else
							{
								right = new ColumnDefinition2(ParameterDirection2.Number, obj.ToString());
							}
						}
					}
				}
				// The operator is evaluated on the literal operands. The result maps to a CLR
				// value: Null gives null, Number gives GetObject(0), Boolean gives a bool, and
				// anything else gives text.
				try
				{
					DataValue value = new BinaryOperands(operands.G(), left, right).Evaluate();
					ParameterDirection2 type = value.GetDataType();
					if (type == ParameterDirection2.Null)
					{
						result = null;
					}
					else if (type == ParameterDirection2.Number)
					{
						result = value.GetObject(0);
					}
					else if (type == ParameterDirection2.Boolean)
					{
						result = value.GetBool(false);
					}
					else
					{
						result = value.GetText(null);
					}
				}
				catch (Exception exc)
				{
					throw new MetadataException("", ExceptionMapper.n(exc));
				}
			}
			else if (argument is SqlExpression && ((SqlExpression)argument).IsResolved())
			{
				// A resolved expression is evaluated on its own, with no row, and its result is
				// mapped the same way as for binary operands.
				try
				{
					DataValue value = ((SqlExpression)argument).Evaluate();
					ParameterDirection2 type = value.GetDataType();
					if (type == ParameterDirection2.Null)
					{
						result = null;
					}
					else if (type == ParameterDirection2.Number)
					{
						result = value.GetObject(0);
					}
					else if (type == ParameterDirection2.Boolean)
					{
						result = value.GetBool(false);
					}
					else
					{
						result = value.GetText(null);
					}
				}
				catch (Exception exc)
				{
					throw new MetadataException("", ExceptionMapper.n(exc));
				}
			}
			else if (argument is LogicalCondition)
			{
				LogicalCondition condition = (LogicalCondition)argument;
				object left2 = FunctionCall.EvaluateArgument(condition.Left(), call, row, columnMap);
				object right2 = FunctionCall.EvaluateArgument(condition.Right(), call, row, columnMap);
				if (condition.GetOperator() == LogicalOperator.And)
				{
					result = (left2 is bool && right2 is bool && (bool)left2 && (bool)right2);
				}
				else
				{
					if (condition.GetOperator() == LogicalOperator.Or)
					{
						result = (left2 is bool && right2 is bool && ((bool)left2 || (bool)right2));
					}
					else
					{
						result = false;
					}
				}
			}
			else if (argument is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)argument;
				object left3 = FunctionCall.EvaluateArgument(comparison.Left(), call, row, columnMap);
				object right3 = FunctionCall.EvaluateArgument(comparison.Right(), call, row, columnMap);
				// Comparison errors, such as values that cannot be compared, give false instead of
				// propagating.
				try
				{
					result = FunctionCall.comparer.T(left3, right3, comparison.GetOperator());
				}
				catch (Exception)
				{
					result = false;
				}
			}
			else if (argument is NotCondition)
			{
				NotCondition negation = (NotCondition)argument;
				object operand = FunctionCall.EvaluateArgument(negation.GetOperand(), call, row, columnMap);
				// Negation is computed by comparing the operand for equality with false, so the
				// result is true only when the operand equals false; errors give false.
				try
				{
					result = FunctionCall.comparer.T(false, operand, ToggleFlag.Equal);
				}
				catch (Exception)
				{
					result = false;
				}
			}
			else if (argument is ExpressionList2)
			{
				// A list becomes an object array of the same length, with each item evaluated in
				// order.
				ExpressionList2 list = (ExpressionList2)argument;
				SqlExpression[] items = list.GetItems();
				object[] values = new object[items.Length];
				for (int i = 0; i < items.Length; i++)
				{
					values[i] = FunctionCall.EvaluateArgument(items[i], call, row, columnMap);
				}
				result = values;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns null when the call, its config store or its definition is missing. Otherwise it
		/// builds the argument array and invokes the definition.
		/// </summary>
		private static object EvaluateCall(FunctionCall call, object row)
		{
			object result;
			if (call == null || call.configStore == null)
			{
				result = null;
			}
			else
			{
				ResultList<object> arguments = new ResultList<object>();
				IInvoker invoker = call.GetDefinition();
				if (invoker == null)
				{
					result = null;
				}
				else
				{
					// SqlFunction2 invokers also receive the call and the row ahead of the
					// evaluated arguments. Example: a SqlFunction2 with two arguments is invoked
					// with four values: call, row, arg0, arg1.
					if (invoker is SqlFunction2)
					{
						arguments.Add(call);
						arguments.Add(row);
					}
					DescriptorCollection columnMap = call.GetColumnMap();
					FunctionCall2 function = call.GetCall();
					int count = function.GetArguments().r();
					for (int i = 0; i < count; i++)
					{
						object argument = function.GetArguments().E(i);
						arguments.Add(FunctionCall.EvaluateArgument(argument, call, row, columnMap));
					}
					object[] array = arguments.M(typeof(object));
					result = invoker.Invoke(array);
				}
			}
			return result;
		}

		/// <summary>
		/// Maps a column name to its "internalcolumnname" entry only when the
		/// UseInternalColumnNames setting is on and a column map exists. A missing or empty entry,
		/// or any exception from the lookup, leaves the name unchanged.
		/// </summary>
		private static string ResolveInternalName(string text, DescriptorCollection columnMap)
		{
			string result = text;
			if (ConnectorRegistry.Settings.E(SettingKey.UseInternalColumnNames) && columnMap != null)
			{
				try
				{
					if (columnMap.HasMatch(null, text))
					{
						result = columnMap.GetColumnNameByName(text, "internalcolumnname");
					}
					if (result == null || result.Length <= 0)
					{
						result = text;
					}
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		private ConnectionBase connection;

		private ValueConverter converter;

		private ISqlExpression source;

		private FunctionCall2 call;

		/// <summary>
		/// Stays null until Create assigns it. When present it is used to translate names for
		/// parameter rows.
		/// </summary>
		private DescriptorCollection columnMap = null;

		private IConfigStore configStore;

		private IInvoker definition;

		private string tableName;

		/// <summary>
		/// Per-instance cache of column-to-index lookups. It is filled on first use and never
		/// cleared.
		/// </summary>
		private TypedHashtable<NamedExpression, int> indexCache = new TypedHashtable<NamedExpression, int>();

		private string policy;

		/// <summary>
		/// Shared by every FunctionCall for comparisons and negation.
		/// </summary>
		private static global::FunctionRegistry comparer = new global::FunctionRegistry();
	}

	/// <summary>
	/// Metadata provider built from one query: computed columns are looked up with GetTable and
	/// constant columns with GetColumns, both by case-insensitive alias.
	/// </summary>
	internal class TableResolver : IMetadataProvider
	{
		public TableResolver(ConnectionBase connection)
		{
			this.connection = connection;
			this.converter = connection.GetFormatOptions();
			this.alias = null;
		}

		/// <summary>
		/// Upper-cases the name before lookup because Collect stores keys upper-cased. An unknown
		/// name gives null.
		/// </summary>
		public IEntityStore GetTable(string name)
		{
			string key = name.ToUpper();
			IEntityStore result;
			if (this.functions.ContainsKey(key))
			{
				result = this.functions.Get(key);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public DataValue GetColumns(string name)
		{
			string key = name.ToUpper();
			DataValue result;
			if (this.constants.ContainsKey(key))
			{
				result = this.constants.Get(key);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void SetAlias(string alias)
		{
			this.alias = alias;
		}

		/// <summary>
		/// Uses query.T() as the expression to collect from.
		/// </summary>
		public void BuildFromQuery(CacheQuery query, TypedHashtable<string, DescriptorCollection> descriptors)
		{
			this.Rebuild(query.T(), descriptors);
		}

		/// <summary>
		/// A null descriptor map is replaced by an empty one. Both lookup maps are cleared before
		/// collecting, so entries from a previous build do not survive.
		/// </summary>
		public void Rebuild(ISqlExpression expression, TypedHashtable<string, DescriptorCollection> descriptors)
		{
			if (descriptors == null)
			{
				descriptors = new TypedHashtable<string, DescriptorCollection>();
			}
			this.functions.Clear();
			this.constants.Clear();
			this.Collect(expression, descriptors);
		}

		/// <summary>
		/// Only SelectQuery expressions, or EKl expressions whose x() is set, have columns
		/// collected. Catalog, schema and display name come from the first source; without a source
		/// they are null, null and "".
		/// </summary>
		private void Collect(ISqlExpression expression, TypedHashtable<string, DescriptorCollection> descriptors)
		{
			ExpressionList<NamedExpression> columns = null;
			TableReference2 table = null;
			if (expression is SelectQuery)
			{
				columns = expression.GetColumns();
				table = expression.FirstSource();
			}
			else
			{
				if (expression is EKl && ((EKl)expression).x() != null)
				{
					columns = ((EKl)expression).x().GetColumns();
					table = ((EKl)expression).x().FirstSource();
				}
			}
			if (columns != null)
			{
				string catalog = null;
				string schema = null;
				string tableName = "";
				if (table != null)
				{
					catalog = table.GetCatalog();
					schema = table.GetSchema();
					tableName = table.GetDisplayName();
				}
				for (int i = 0; i < columns.r(); i++)
				{
					NamedExpression column = columns.E(i);
					DescriptorCollection columnMap = null;
					// Descriptors are loaded once per lower-cased table name from the connection's
					// pseudo columns and stored back into the shared map, so later columns, nested
					// queries and callers reuse them.
					if (column is FunctionCall2 || column is BinaryExpression)
					{
						if (!MetadataHelper.Hs(tableName))
						{
							string key = tableName.ToLower();
							if (descriptors.ContainsKey(key))
							{
								columnMap = descriptors.Get(key);
							}
							else
							{
								columnMap = this.connection.GetPseudoColumns(catalog, schema, tableName);
								descriptors.Set(key, columnMap);
							}
						}
						FunctionCall2 function;
						if (column is FunctionCall2)
						{
							function = (FunctionCall2)column;
						}
						else
						{
							// A binary expression is wrapped as a one-argument "EXPR" function.
							// The function is named by the expression's alias only when the
							// expression was renamed and that alias is not blank.
							if (column is BinaryExpression)
							{
								ExpressionList<SqlExpression> arguments = new ExpressionList<SqlExpression>();
								arguments.Add(column.Inner());
								string name = null;
								if (column.IsRenamed())
								{
									name = column.Alias();
								}
								if (!MetadataHelper.Hs(name))
								{
									function = new FunctionCall2("EXPR", name, arguments);
								}
								else
								{
									function = new FunctionCall2("EXPR", arguments);
								}
							}
							else
							{
								// The column is of neither kind checked above, so it is reported
								// as an invalid column name.
								throw ErrorFactory.w("Invalid column name '{0}'.", column.Name(), new object[0]);
							}
						}
						// An alias set through SetAlias overrides the FunctionPolicy setting.
						// Create validates the function, so an unknown function or a wrong
						// argument count fails the whole build.
						string policy;
						if (this.alias == null)
						{
							policy = ConnectorRegistry.Settings.s(SettingKey.FunctionPolicy, "");
						}
						else
						{
							policy = this.alias;
						}
						this.functions.Set(column.Alias().ToUpper(), FunctionCall.Create(this.connection, this.converter, expression, function, tableName, columnMap, policy));
					}
					else
					{
						if (column is ColumnExpression)
						{
							this.constants.Set(column.Alias().ToUpper(), column.Evaluate());
						}
						else
						{
							// A column wrapping a subquery is collected recursively into the same
							// maps, using the same descriptor map.
							if (column is ExpressionReference)
							{
								ExpressionWrapper2 wrapper = (ExpressionWrapper2)((ExpressionReference)column).Inner();
								if (wrapper != null)
								{
									this.Collect(wrapper.GetQuery(), descriptors);
								}
							}
						}
					}
				}
			}
		}

		private ConnectionBase connection;

		private ValueConverter converter;

		private string alias;

		private TypedHashtable<string, IEntityStore> functions = new TypedHashtable<string, IEntityStore>();

		private TypedHashtable<string, DataValue> constants = new TypedHashtable<string, DataValue>();
	}

	/// <summary>
	/// Execution-context decorator. Most calls forward to the inner context when there is one and
	/// otherwise return a neutral default (ready, zero rows, empty arrays or null). Writer creation
	/// adds alias rewriting and reader wrapping.
	/// </summary>
	internal class DelegatingSource : IExecutionContext, INode
	{
		/// <summary>
		/// Registers itself as the inner context's successor, so the inner context can reach this
		/// wrapper.
		/// </summary>
		public DelegatingSource(IExecutionContext inner)
		{
			this.inner = inner;
			if (this.inner != null)
			{
				this.inner.SetSuccessor(this);
			}
		}

		public void SetSuccessor(INode node)
		{
			this.successor = node;
		}

		public INode GetSuccessor()
		{
			INode result = this.successor;
			return result;
		}

		/// <summary>
		/// The store is cast to ConnectionBase, so any other store type throws. GetState and
		/// CreateWriter use this connection, so this call must come first.
		/// </summary>
		public void SetConnection(ITableStore store)
		{
			this.context = (ConnectionBase)((object)store);
			if (this.inner != null)
			{
				this.inner.SetConnection(store);
			}
		}

		public ConnectionInfo GetState()
		{
			ConnectionInfo result = this.context.CreateConnectionInfo();
			return result;
		}

		public bool IsReady()
		{
			bool result;
			if (this.inner != null)
			{
				result = this.inner.IsReady();
			}
			else
			{
				result = true;
			}
			return result;
		}

		public void SetReady(bool ready)
		{
			if (this.inner != null)
			{
				this.inner.SetReady(ready);
			}
		}

		public void Begin()
		{
			if (this.inner != null)
			{
				this.inner.Begin();
			}
		}

		public void Commit()
		{
			if (this.inner != null)
			{
				this.inner.Commit();
			}
		}

		public void Rollback()
		{
			if (this.inner != null)
			{
				this.inner.Rollback();
			}
		}

		public int GetRowCount()
		{
			int result;
			if (this.inner != null)
			{
				result = this.inner.GetRowCount();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public void SetRowCount(int count)
		{
			if (this.inner != null)
			{
				this.inner.SetRowCount(count);
			}
		}

		public string[] GetColumnNames()
		{
			string[] result;
			if (this.inner != null)
			{
				result = this.inner.GetColumnNames();
			}
			else
			{
				result = new string[0];
			}
			return result;
		}

		public AttributeSet[] GetFields(string name)
		{
			AttributeSet[] result;
			if (this.inner != null)
			{
				result = this.inner.GetFields(name);
			}
			else
			{
				result = new AttributeSet[0];
			}
			return result;
		}

		public SchemaObject[] GetTables(string catalog, string schema)
		{
			SchemaObject[] result;
			if (this.inner != null)
			{
				result = this.inner.GetTables(catalog, schema);
			}
			else
			{
				result = new SchemaObject[0];
			}
			return result;
		}

		public SchemaObject[] GetViews(string catalog, string schema)
		{
			SchemaObject[] result;
			if (this.inner != null)
			{
				result = this.inner.GetViews(catalog, schema);
			}
			else
			{
				result = new SchemaObject[0];
			}
			return result;
		}

		public ColumnInfo[] GetRows(string catalog, string schema, string table)
		{
			ColumnInfo[] result;
			if (this.inner != null)
			{
				result = this.inner.GetRows(catalog, schema, table);
			}
			else
			{
				result = new ColumnInfo[0];
			}
			return result;
		}

		public TableReference[] GetProcedures(string catalog, string schema)
		{
			TableReference[] result;
			if (this.inner != null)
			{
				result = this.inner.GetProcedures(catalog, schema);
			}
			else
			{
				result = new TableReference[0];
			}
			return result;
		}

		public ColumnSpec[] GetParameters(string catalog, string schema, string procedure)
		{
			ColumnSpec[] result;
			if (this.inner != null)
			{
				result = this.inner.GetParameters(catalog, schema, procedure);
			}
			else
			{
				result = new ColumnSpec[0];
			}
			return result;
		}

		public IRowSet CreateReader(ExpressionContext expressionContext)
		{
			IRowSet result;
			if (this.inner != null)
			{
				result = this.inner.CreateReader(expressionContext);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// When query.B() is set, the query's function aliases are rewritten and the inner writer
		/// is created from the rewritten context. Its reader is then wrapped so computed columns
		/// are resolved through a TableResolver; otherwise the inner reader is returned unchanged.
		/// </summary>
		public IRowSet CreateWriter(ExpressionContext expressionContext, ResultList<QueryParameter> parameters, int mode)
		{
			CacheQuery query = expressionContext.GetContext();
			CacheQuery rewritten = query;
			if (query.B() != null)
			{
				rewritten = this.RewriteAliases(query);
				// Parameter binding against the configured ParameterNames runs only when mode has
				// bit 2 set.
				if (ModeBits.IsBit2Set(mode))
				{
					IntParser.M(rewritten, parameters, ConnectorRegistry.Settings.n(SettingKey.ParameterNames, new string[0]));
				}
				expressionContext = new ExpressionContext(rewritten, expressionContext.GetIndex());
			}
			IRowSet rows = null;
			if (this.inner != null)
			{
				rows = this.inner.CreateWriter(expressionContext, parameters, mode);
			}
			ISqlExpression source = query.T();
			TableReference2 table = null;
			if (source != null)
			{
				table = source.FirstSource();
			}
			// Without a first source, an empty-named table reference is used, so the later lookups
			// still have a table to name.
			if (table == null)
			{
				table = new TableReference2("");
			}
			IRowSet result;
			if (query.B() != null)
			{
				// This loop reads the reader's columns, so it needs a non-null reader from the
				// inner context. Each column is grouped by lower-cased table name: a blank name
				// means the main table, and a known source name is replaced by its display name.
				TypedHashtable<string, DescriptorCollection> descriptors = new TypedHashtable<string, DescriptorCollection>();
				ColumnInfo[] columns = rows.GetColumns();
				for (int i = 0; i < columns.Length; i++)
				{
					ColumnInfo column = columns[i];
					string tableName = column.k();
					if (MetadataHelper.Hs(tableName))
					{
						tableName = table.GetDisplayName();
					}
					else
					{
						TableReference2 found = source.FindSourceByName(tableName);
						if (found != null)
						{
							tableName = found.GetDisplayName();
						}
					}
					string key = tableName.ToLower();
					DescriptorCollection collection;
					if (descriptors.ContainsKey(key))
					{
						collection = descriptors.Get(key);
					}
					else
					{
						// A new group is also registered under its lower-cased InternalTableName
						// when there is one, so both names share one collection.
						collection = new DescriptorCollection();
						descriptors.Set(key, collection);
						string internalName = column.T("InternalTableName");
						if (!MetadataHelper.Hs(internalName))
						{
							string internalKey = internalName.ToLower();
							descriptors.Set(internalKey, collection);
						}
					}
					collection.E(column);
				}
				// A join query is replaced by a plain select built from the join's columns and
				// first source. Both query and rewritten point to that new query from here on.
				if (query.B() is JoinQuery)
				{
					JoinQuery join = (JoinQuery)query.B();
					IDialect dialect = IDialect.r();
					dialect.l(new SelectQuery((IQueryTranslator)null));
					dialect.s(join.GetColumns());
					dialect.Wr(join.FirstSource());
					query = (rewritten = CacheQuery.h(dialect.s()));
				}
				// When rewritten.B().j() holds, the query is expanded against the reader; the
				// expanded form replaces query only when it differs.
				if (rewritten.B() != null && rewritten.B().j())
				{
					CacheQuery expanded = SelectExpander.ExpandQueryWithCache(query, rows);
					if (!expanded.Equals(query))
					{
						query = expanded;
					}
				}
				TableResolver resolver = new TableResolver(this.context);
				resolver.BuildFromQuery(query, descriptors);
				IMetadataProvider provider = resolver;
				SchemaColumnBuilder builder = new SchemaColumnBuilder(this.context, provider, table.GetCatalog(), table.GetSchema(), table.GetDisplayName(), descriptors);
				query.T().Accept(builder);
				result = new DataReaderAdapter(rows, query.T(), this.context, ConnectorRegistry.Settings.q(SettingKey.MatchColumnAliases, false));
			}
			else
			{
				result = rows;
			}
			return result;
		}

		public void Open()
		{
			if (this.inner != null)
			{
				this.inner.Open();
			}
		}

		public void Close()
		{
			if (this.inner != null)
			{
				this.inner.Close();
			}
		}

		public void Dispose2()
		{
			if (this.inner != null)
			{
				this.inner.Dispose2();
			}
		}

		/// <summary>
		/// Returns the inner context itself, not a copy, and drops this wrapper.
		/// </summary>
		public IExecutionContext Clone()
		{
			IExecutionContext result = this.inner;
			return result;
		}

		/// <summary>
		/// Rewrites a copy made by QN, so the caller's query is never modified. If the rewriter
		/// reports no change, the original is returned. Otherwise the copy is marked with
		/// FunctionAliasesResolved set to true. Any failure is rethrown as a MetadataException
		/// tagged "FuncAliasContext".
		/// </summary>
		public CacheQuery RewriteAliases(CacheQuery query)
		{
			CacheQuery copy = (CacheQuery)query.QN();
			ExpressionRewriter rewriter = new ExpressionRewriter(copy, this.context.GetCustomFunctions(), this.GetState());
			CacheQuery result;
			try
			{
				if (!rewriter.Evaluate(copy))
				{
					result = query;
				}
				else
				{
					EtC flags = new EtC();
					flags.h(Etz.FunctionAliasesResolved, true);
					copy.w(flags.a());
					result = copy;
				}
			}
			catch (Exception ex)
			{
				throw new MetadataException("FuncAliasContext", MetadataHelper.QN(ex));
			}
			return result;
		}

		protected internal INode successor;

		protected internal IExecutionContext inner;

		protected internal ConnectionBase context;
	}

	/// <summary>
	/// Rewrites query parts by phase. In the select list it rebinds columns and flattens functions
	/// and expressions, and in ORDER BY, WHERE and HAVING it replaces references to function
	/// aliases with the functions themselves.
	/// </summary>
	internal class ExpressionRewriter : ConditionRewriter
	{
		public ExpressionRewriter(CacheQuery query, IConfigStore configStore, ConnectionInfo connectionInfo)
		{
			this.configStore = configStore;
			this.connectionInfo = connectionInfo;
			this.query = query;
			this.CollectColumns();
		}

		/// <summary>
		/// Column references and constants become candidates for rebinding; functions are kept to
		/// match aliases. Other column kinds are ignored.
		/// </summary>
		private void CollectColumns()
		{
			this.columns = new ExpressionList<NamedExpression>();
			this.functions = new ExpressionList<FunctionCall2>();
			foreach (NamedExpression column in this.query.T().GetColumns())
			{
				if (column is CommandType)
				{
					this.columns.Add(column);
				}
				else
				{
					if (column is FunctionCall2)
					{
						this.functions.Add((FunctionCall2)column);
					}
					else
					{
						if (column is ColumnExpression)
						{
							this.columns.Add(column);
						}
					}
				}
			}
		}

		/// <summary>
		/// Expansion runs only when connectionInfo.D() is false.
		/// </summary>
		private bool ShouldExpand()
		{
			bool result = !this.connectionInfo.D();
			return result;
		}

		private bool IsExpandable(string tableName, FunctionCall2 function)
		{
			bool result = this.configStore.HasOption(tableName, function.Name());
			return result;
		}

		/// <summary>
		/// A column reference whose name matches the alias of a renamed select-list function is
		/// replaced by that function, the first match winning. Example: ORDER BY total, with SUM(x)
		/// AS total in the select list, is rewritten to sort by SUM(x).
		/// </summary>
		protected override NamedExpression Rewrite(NamedExpression expression)
		{
			if (this.phase == ParameterMode.Select)
			{
				if (this.ShouldExpand())
				{
					expression = QueryNormalizer.RebindColumn(expression, this.columns);
				}
			}
			else
			{
				if (this.phase == ParameterMode.OrderBy || this.phase == ParameterMode.Where || this.phase == ParameterMode.Having)
				{
					bool flag = false;
					FunctionCall2 match = null;
					if (expression is CommandType)
					{
						foreach (FunctionCall2 function in this.functions)
						{
							if (function.IsRenamed() && MetadataHelper.HX(function.Alias(), expression.Name()))
							{
								flag = true;
								match = function;
								break;
							}
						}
					}
					if (flag)
					{
						expression = match;
					}
					else
					{
						// Without an alias match, the expression is rebound to the collected
						// columns and any alias is removed, since aliases are not used outside the
						// select list.
						if (this.ShouldExpand())
						{
							expression = QueryNormalizer.RebindColumn(expression, this.columns);
							if (expression.IsRenamed())
							{
								expression = ExpressionRewriter.StripAlias(expression);
							}
						}
					}
				}
			}
			return expression;
		}

		/// <summary>
		/// Only ORDER BY items over a named expression are rewritten. A new item is built, keeping
		/// the other three parts, only when the expression object changed.
		/// </summary>
		protected override IOrderItem Rewrite(IOrderItem item)
		{
			if (this.phase == ParameterMode.OrderBy && item.j() is NamedExpression)
			{
				NamedExpression original = (NamedExpression)item.j();
				NamedExpression rewritten = this.Rewrite((NamedExpression)item.j());
				if (original != rewritten)
				{
					item = new IOrderItem(rewritten, item.v(), item.f(), item.P());
				}
			}
			return item;
		}

		/// <summary>
		/// Builds a new list and tracks in flag whether anything changed; if nothing changed, the
		/// original list object is returned. In the select phase, expandable functions and every
		/// binary expression are flattened into their columns, and constant columns are dropped.
		/// </summary>
		protected override ExpressionList<T> Rewrite<T>(ExpressionList<T> list)
		{
			ExpressionList<T> result = new ExpressionList<T>();
			bool flag = false;
			foreach (T item in list)
			{
				if (item is NamedExpression)
				{
					NamedExpression expression = this.Rewrite((NamedExpression)(object)item);
					if ((object)expression != (object)item)
					{
						flag = true;
					}
					if (this.phase == ParameterMode.Select && expression is FunctionCall2)
					{
						if (this.IsExpandable(this.currentNode.I(), (FunctionCall2)expression))
						{
							ExpressionList<NamedExpression> expanded = QueryNormalizer.FlattenProjection(expression, this.columns);
							foreach (NamedExpression value in expanded)
							{
								result.Add((T)(object)value);
							}
							flag = true;
						}
						else
						{
							result.Add((T)(object)expression);
						}
					}
					else
					{
						if (this.phase == ParameterMode.Select && expression is BinaryExpression)
						{
							ExpressionList<NamedExpression> expanded2 = QueryNormalizer.FlattenProjection(expression, this.columns);
							foreach (NamedExpression value2 in expanded2)
							{
								result.Add((T)(object)value2);
							}
							flag = true;
						}
						else
						{
							if (this.phase == ParameterMode.Select && expression is ColumnExpression)
							{
								flag = true;
							}
							else
							{
								result.Add((T)(object)expression);
							}
						}
					}
				}
				else
				{
					if (item is IOrderItem)
					{
						IOrderItem orderItem = this.Rewrite((IOrderItem)(object)item);
						if ((object)orderItem != (object)item)
						{
							// A rewritten order item that is null is dropped but still counts as a
							// change.
							if (orderItem != null)
							{
								result.Add((T)(object)orderItem);
							}
							flag = true;
						}
						else
						{
							result.Add(item);
						}
					}
					else
					{
						result.Add(item);
					}
				}
			}
			if (flag)
			{
				// A select list left empty, for example one that held only constants, gets the
				// placeholder COLUMN0 with the value 1, so the query still selects a column.
				if (this.phase == ParameterMode.Select && 0 == result.r())
				{
					ColumnExpression placeholder = new ColumnExpression("COLUMN0", new ColumnDefinition2(ParameterDirection2.Number, "1"));
					result.Add((T)(object)placeholder);
				}
				return result;
			}
			return list;
		}

		/// <summary>
		/// Rebuilds column references and constants without their alias. Other expression kinds, or
		/// ones not renamed, are returned as they are.
		/// </summary>
		private static NamedExpression StripAlias(NamedExpression expression)
		{
			NamedExpression result = expression;
			if (expression.IsRenamed())
			{
				if (expression is CommandType)
				{
					CommandType reference = (CommandType)expression;
					result = new CommandType(reference.TableName(), reference.Name(), reference.Source());
				}
				else
				{
					if (expression is ColumnExpression)
					{
						ColumnExpression constant = (ColumnExpression)expression;
						result = new ColumnExpression((ColumnDefinition2)constant.Inner());
					}
				}
			}
			return result;
		}

		private IConfigStore configStore;

		private ConnectionInfo connectionInfo;

		private ExpressionList<NamedExpression> columns;

		private ExpressionList<FunctionCall2> functions;

		private CacheQuery query;
	}
}
