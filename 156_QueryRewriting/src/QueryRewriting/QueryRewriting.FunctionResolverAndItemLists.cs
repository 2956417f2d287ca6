/*
 * Resolves function names found in queries to expression objects, and supplies a list base that
 * looks up catalog columns by name. FunctionResolver first asks an inner builder taken from the
 * connection. It then falls back, in an order set by a precedence-mode string, to a static table
 * of built-ins, a per-instance cache built from the connection's supported-functions setting plus
 * registered constant functions, and user and registered dictionaries. Initialize must run before
 * BuildParameter, BuildQuery or Process, because it sets the inner builder and the mode.
 * ResolveFunction and CanUseFullFunction decide, recursively over a column's arguments, whether a
 * call may be resolved as a full function. NamedItemList keeps its items in a list with a lazily
 * built name index that every mutation through its methods clears.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	/// <summary>
	/// All instances share the static globalFunctions and constantFunctions tables. Each instance
	/// holds its own cache, its user and registered dictionaries, its scope, and the settings read
	/// by Initialize.
	/// </summary>
	internal sealed class FunctionResolver : IQueryBuilder
	{
		/// <summary>
		/// Fills globalFunctions before first use, so the static lookups in BuildParameter and
		/// CreateDefaultFunction never see a null table.
		/// </summary>
		static FunctionResolver()
		{
			RegisterBuiltIns();
		}

		public FunctionResolver(ConnectionBase connection) : this(connection, (FunctionResolver)null)
		{
		}

		/// <summary>
		/// Non-null dictionaries of the source are shared by reference, so a later Set through
		/// either resolver is seen by both. functionCache is not shared and is rebuilt on first
		/// use.
		/// </summary>
		public FunctionResolver(ConnectionBase connection, FunctionResolver source)
		{
			this.connection = connection;
			if (source != null)
			{
				registeredFunctions = source.registeredFunctions;
				userFunctions = source.userFunctions;
			}
		}

		public void Initialize()
		{
			// The service may come back null; every method that consults innerBuilder checks for
			// that first.
			innerBuilder = (IQueryBuilder)connection.GetService(typeof(IQueryBuilder));
			precedenceMode = connection.GetStringSetting(OptionKey.FunctionPrecedence, "WithoutPrecedence");
			rewriteEnabled = connection.GetBoolSetting(OptionKey.RewriteFunctions, false);
		}

		/// <summary>
		/// Builds a fresh table each time it is called, so entries added earlier by
		/// RegisterGlobalFunction are dropped by a later call.
		/// </summary>
		public static void RegisterBuiltIns()
		{
			globalFunctions = SortedMapFactory.CreateIgnoreCase<IExpression>();
			globalFunctions.Replace22("CASE", new CaseFunction());
			globalFunctions.Replace22("CAST", new CastFunction());
			globalFunctions.Replace22("ISNULL", new IsNullFunction2());
			globalFunctions.Replace22("SCOPE_IDENTITY", new ScopeIdentityFunction());
			globalFunctions.Replace22("SYSTEM_VARIABLE", new RowCountVariable());
		}

		/// <summary>
		/// Initialize rereads the settings for the copy. The dictionaries are shared by reference,
		/// and functionCache starts empty, so the copy loads it again.
		/// </summary>
		public FunctionResolver WithScope(QueryNode scope)
		{
			FunctionResolver resolver = new FunctionResolver(connection);
			resolver.Initialize();
			resolver.userFunctions = userFunctions;
			resolver.registeredFunctions = registeredFunctions;
			resolver.includeRegistered = includeRegistered;
			resolver.scope = scope;
			return resolver;
		}

		/// <summary>
		/// A function whose IsConstant is true is only queued in constantFunctions. That list is
		/// read once per instance when LoadFunctionCache first runs, so resolvers that already
		/// built their cache never see it. Any other function replaces the global entry under its
		/// upper-cased name. Null functions and empty names are ignored.
		/// </summary>
		public static void RegisterGlobalFunction(IExpression function)
		{
			string name = function == null ? null : function.GetText();
			if (StringUtil2.IsNullOrEmpty(name))
			{
				return;
			}
			string key = name.ToUpper();
			if (function.IsConstant())
			{
				if (constantFunctions == null)
				{
					constantFunctions = new ResultList<IExpression>();
				}
				constantFunctions.Add(function);
			}
			else
			{
				globalFunctions.Replace22(key, function);
			}
		}

		/// <summary>
		/// Keys are upper-cased, so adding "Foo" after "FOO" replaces the earlier entry.
		/// </summary>
		public void AddUserFunction(IExpression function)
		{
			string name = function == null ? null : function.GetText();
			if (StringUtil2.IsNullOrEmpty(name))
			{
				return;
			}
			string key = name.ToUpper();
			if (userFunctions == null)
			{
				userFunctions = new PropertyDictionary<string, IExpression>();
			}
			userFunctions.Set(key, function);
		}

		public void SetIncludeRegistered(bool include)
		{
			includeRegistered = include;
		}

		/// <summary>
		/// Kind 1 looks only in the global table, kind 2 looks in the cache and may create a
		/// default function, and kind 0 searches both in an order picked by the mode. Any miss then
		/// tries the user dictionary and then the registered one. Example: kind 0, mode
		/// "WithoutPrecedence", name "sum" gives key "SUM". If neither the global table nor the
		/// cache holds it, the result comes from userFunctions or is null.
		/// </summary>
		public IExpression BuildParameter(string name, int kind, string mode)
		{
			// Callers in this file pass null, so the precedence mode read by Initialize usually
			// decides.
			if (mode == null)
			{
				mode = precedenceMode;
			}
			IExpression function = null;
			if (innerBuilder != null)
			{
				// An exception from the inner builder is swallowed, and resolution falls through
				// to the local tables.
				try
				{
					function = innerBuilder.BuildParameter(name, kind, mode);
					if (function != null)
					{
						return function;
					}
				}
				catch (Exception)
				{
				}
			}
			PropertyDictionary<string, IExpression> cache = LoadFunctionCache();
			string key = name.ToUpper();
			if (kind == 1)
			{
				if (globalFunctions.ContainsKey(key))
				{
					return globalFunctions.GetValue22(key);
				}
			}
			else if (kind == 2)
			{
				if (cache.ContainsKey((object)key))
				{
					return cache.Get(key);
				}
				// In "FullFunction" mode every kind 2 name missing from the cache gets a fresh
				// default function. Such a lookup never returns null and never reaches the user or
				// registered dictionaries.
				if (StringUtil2.EqualsIgnoreCase("FullFunction", mode))
				{
					return CreateDefaultFunction(name);
				}
				// In "UnregisteredFunction" mode a default is made only for names absent from the
				// global table; globally known names fall through to the user and registered
				// lookups.
				if (StringUtil2.EqualsIgnoreCase("UnregisteredFunction", mode) && !globalFunctions.ContainsKey(key))
				{
					return CreateDefaultFunction(name);
				}
			}
			else if (kind == 0)
			{
				// "WithoutPrecedence" checks the global table before the cache.
				if (StringUtil2.EqualsIgnoreCase("WithoutPrecedence", mode))
				{
					if (globalFunctions.ContainsKey(key))
					{
						return globalFunctions.GetValue22(key);
					}
					if (cache.ContainsKey((object)key))
					{
						return cache.Get(key);
					}
				}
				else if (StringUtil2.EqualsIgnoreCase("Disable", mode))
				{
					if (globalFunctions.ContainsKey(key))
					{
						return globalFunctions.GetValue22(key);
					}
				}
				else
				{
					if (cache.ContainsKey((object)key))
					{
						return cache.Get(key);
					}
					if (globalFunctions.ContainsKey(key))
					{
						return globalFunctions.GetValue22(key);
					}
				}
			}
			if (userFunctions != null && userFunctions.ContainsKey((object)key))
			{
				function = userFunctions.Get(key);
			}
			// Registered functions are consulted only while includeRegistered is true, which is
			// its default.
			if (function == null && includeRegistered && registeredFunctions != null && registeredFunctions.ContainsKey((object)key))
			{
				function = registeredFunctions.Get(key);
			}
			if (function != null)
			{
				// A constant function found in the user or registered dictionaries is rejected for
				// kind 1 lookups.
				if (kind == 1 && function.IsConstant())
				{
					return null;
				}
				if (kind == 2 && !function.IsConstant())
				{
					return function;
				}
			}
			return function;
		}

		/// <summary>
		/// An exception from the inner builder is not caught here. With skipContext true the
		/// context stays null, which skips the exclusion-list check in CanUseFullFunction.
		/// </summary>
		public IExpression BuildQuery(AliasedColumn column, bool skipContext)
		{
			if (innerBuilder != null)
			{
				IExpression function = innerBuilder.BuildQuery(column, skipContext);
				if (function != null)
				{
					return function;
				}
			}
			IQueryContext context = null;
			if (!skipContext)
			{
				context = connection.GetQueryContext();
			}
			return ResolveFunction(this, context, scope, column, precedenceMode);
		}

		/// <summary>
		/// The duplicate check is a kind 0 lookup, so a name already known to the inner builder,
		/// the tables chosen by the mode, or the user dictionary makes this throw ObjectExists.
		/// </summary>
		public void Append(IExpression function)
		{
			string name = function == null ? null : function.GetText();
			if (StringUtil2.IsNullOrEmpty(name))
			{
				return;
			}
			string key = name.ToUpper();
			if (this.BuildParameter(name, 0, precedenceMode) != null)
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ObjectExists, "The function '{0}' already exists.", new object[] { name });
			}
			if (registeredFunctions == null)
			{
				registeredFunctions = new PropertyDictionary<string, IExpression>();
			}
			registeredFunctions.Set(key, function);
		}

		/// <summary>
		/// Built once per instance and reused. Each supported name maps to CreateDefaultFunction of
		/// its upper-cased form; repeated names keep the first entry. Constant functions are
		/// applied afterwards and overwrite same-named entries. Example: supported "count" becomes
		/// key "COUNT" with BuiltInFunction("COUNT", 11, 0, 1, true).
		/// </summary>
		public PropertyDictionary<string, IExpression> LoadFunctionCache()
		{
			if (functionCache == null)
			{
				functionCache = new PropertyDictionary<string, IExpression>();
				string[] names = connection.GetStringArraySetting(OptionKey.SupportedFunctions, null);
				for (int index = 0; names != null && index < names.Length; index++)
				{
					string key = names[index].ToUpper();
					if (!functionCache.ContainsKey((object)key))
					{
						functionCache.Set(key, CreateDefaultFunction(key));
					}
				}
				if (constantFunctions != null)
				{
					for (int index = 0; index < constantFunctions.GetCount(); index++)
					{
						IExpression function = constantFunctions.GetAt(index);
						if (function != null)
						{
							string name = function.GetText();
							if (!StringUtil2.IsNullOrEmpty(name))
							{
								functionCache.Set(name.ToUpper(), function);
							}
						}
					}
				}
			}
			return functionCache;
		}

		public bool IsRewriteEnabled()
		{
			return rewriteEnabled;
		}

		/// <summary>
		/// The mode argument picks the branch, but the BuildParameter calls pass null, so the
		/// lookups inside still use the resolver's own precedence mode. noTable is true when there
		/// is no scope, no FROM table, or a table with an empty name. Example: mode "FullFunction",
		/// null scope and AllowFunctionsWithoutTable false make the second test false, so control
		/// takes the last branch.
		/// </summary>
		public static IExpression ResolveFunction(FunctionResolver resolver, IQueryContext context, QueryNode scope, AliasedColumn column, string mode)
		{
			string name = ((Expression2)column).GetName();
			bool allowWithoutTable = resolver.connection.GetBoolSetting(OptionKey.AllowFunctionsWithoutTable, false);
			bool noTable = scope == null || (scope.GetFromTable() == null || NameNormalizer.IsEmptyName(scope.GetFromTable().GetName()));
			IExpression function = null;
			if (mode != null && StringHelper.EqualsIgnoreCase(mode, "Disable"))
			{
				function = CreateLocalFunction((IQueryBuilder)resolver, name, noTable);
			}
			else if (mode != null && StringHelper.EqualsIgnoreCase(mode, "FullFunction") && !(noTable && !allowWithoutTable))
			{
				// Failures of the kind 2 lookup are swallowed, and a default function is created
				// instead, so this branch never returns null.
				try
				{
					function = resolver.BuildParameter(name, 2, null);
				}
				catch (Exception)
				{
				}
				if (function == null)
				{
					function = CreateDefaultFunction(name);
				}
			}
			else
			{
				if (CanUseFullFunction(resolver, context, scope, column))
				{
					function = resolver.BuildParameter(name, 2, null);
				}
				else
				{
					function = resolver.BuildParameter(name, 1, null);
				}
				// In "UnregisteredFunction" mode a miss becomes a BuiltInFunction with up to 1000
				// arguments, but only when a table is present or functions without a table are
				// allowed.
				if (function == null && mode != null && StringHelper.EqualsIgnoreCase(mode, "UnregisteredFunction") && !(noTable && !allowWithoutTable))
				{
					function = new BuiltInFunction(name.ToUpper(), -99, 0, 1000);
				}
			}
			return function;
		}

		/// <summary>
		/// A known non-constant function disqualifies the column at once, and a constant nullable
		/// one qualifies it at once. Otherwise the column must pass the scope's exclusion list and
		/// the mixed-source test, and every AliasedColumn argument must pass this same test
		/// recursively.
		/// </summary>
		private static bool CanUseFullFunction(FunctionResolver resolver, IQueryContext context, QueryNode scope, AliasedColumn column)
		{
			string name = ((Expression2)column).GetName();
			IExpression function = resolver.BuildParameter(name, 0, null);
			if (function != null)
			{
				if (!function.IsConstant())
				{
					return false;
				}
				if (function.IsNullable())
				{
					return true;
				}
			}
			if (context != null && scope != null)
			{
				// The context returns the expressions for a request built from this connection and
				// scope; a column listed there is refused full-function handling.
				ResultList<object> excluded = context.GetItemByRef((CacheRequest)new ConnectedCacheRequest(resolver.connection, new ConnectionSource(new ICommandText(scope), 1))).GetExpressions();
				if (excluded != null && excluded.Contains(column))
				{
					return false;
				}
			}
			if (HasMixedSources(resolver, column, resolver.IsRewriteEnabled(), scope))
			{
				return false;
			}
			foreach (Expression argument in column.GetArguments())
			{
				if ((object)argument is AliasedColumn && !CanUseFullFunction(resolver, context, scope, (AliasedColumn)(object)argument))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only ColumnReference arguments are examined. While rewriting is disabled, references
		/// from tables with different aliases count as mixed. Example: a.x and b.y give "a" against
		/// "b" and return true. A reference that resolves through a nested source to a column whose
		/// function is nullable also returns true.
		/// </summary>
		private static bool HasMixedSources(IQueryBuilder builder, AliasedColumn column, bool rewriteEnabled, QueryNode scope)
		{
			string tableAlias = null;
			ExpressionList<Expression> arguments = column.GetArguments();
			for (int index = 0; index < arguments.GetCount(); index++)
			{
				Expression argument = arguments.GetAt(index);
				if (!((object)argument is ColumnReference))
				{
					continue;
				}
				ColumnReference reference = (ColumnReference)(object)argument;
				SelectQuery table = reference.GetTable();
				if (table != null && !rewriteEnabled)
				{
					if (tableAlias != null)
					{
						if (!StringUtil2.EqualsIgnoreCase(tableAlias, table.GetAlias()))
						{
							return true;
						}
					}
					else
					{
						tableAlias = table.GetAlias();
					}
				}
				// The resolved expression is used only for the nullable check below; the column's
				// arguments are not replaced.
				argument = ResolveColumnReference(reference, scope);
				if ((object)argument is AliasedColumn)
				{
					IExpression function = builder.BuildParameter(((Expression2)(AliasedColumn)(object)argument).GetName(), 0, null);
					if (function != null && function.IsNullable())
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Applies only to SelectNode scopes and alias-qualified references. Tables are searched
		/// before joins, and the first nested source whose alias matches, case-insensitively, and
		/// which has a column aliased like the referenced column wins. Otherwise the reference
		/// comes back unchanged.
		/// </summary>
		private static Expression ResolveColumnReference(ColumnReference reference, QueryNode scope)
		{
			if (!((object)scope is SelectNode))
			{
				return reference;
			}
			if (!(reference.GetTable() != null && !StringUtil2.IsNullOrEmpty(reference.GetTable().GetAlias())))
			{
				return reference;
			}
			string alias = reference.GetTable().GetAlias();
			ExpressionList<SelectQuery> tables = ((SelectNode)(object)scope).GetTables();
			for (int index = 0; index < tables.GetCount(); index++)
			{
				SelectQuery table = tables.GetAt(index);
				if (table.HasNestedSource() && StringUtil2.EqualsIgnoreCase(table.GetAlias(), alias))
				{
					ColumnSetNode nested = table.GetNestedSource();
					Expression2 match = FindByAlias(reference.GetColumnName(), nested.GetColumns());
					if (match != null)
					{
						return match;
					}
				}
			}
			ExpressionList<TableSource> joins = ((SelectNode)(object)scope).GetJoins();
			for (int index = 0; index < joins.GetCount(); index++)
			{
				TableSource join = joins.GetAt(index);
				if (join.GetQuery().HasNestedSource() && StringUtil2.EqualsIgnoreCase(join.GetQuery().GetAlias(), alias))
				{
					ColumnSetNode nested = join.GetQuery().GetNestedSource();
					Expression2 match = FindByAlias(reference.GetColumnName(), nested.GetColumns());
					if (match != null)
					{
						return match;
					}
				}
			}
			return reference;
		}

		/// <summary>
		/// Returns the first column whose alias equals the name case-insensitively, or null for an
		/// empty name or an empty or null list.
		/// </summary>
		private static Expression2 FindByAlias(string name, ExpressionList<Expression2> columns)
		{
			if (!(!StringUtil2.IsNullOrEmpty(name) && columns != null && columns.GetCount() != 0))
			{
				return null;
			}
			for (int index = 0; index < columns.GetCount(); index++)
			{
				if (StringUtil2.EqualsIgnoreCase(name, columns.GetAt(index).GetAlias()))
				{
					return columns.GetAt(index);
				}
			}
			return null;
		}

		/// <summary>
		/// Exceptions from the inner builder's Process propagate, but any failure during local
		/// resolution yields false. Success here means a constant function was resolved.
		/// </summary>
		public bool Process(SelectQuery query, AliasedColumn column, bool skipContext)
		{
			if (innerBuilder != null && innerBuilder.Process(query, column, skipContext))
			{
				return true;
			}
			try
			{
				IExpression function = BuildQuery(column, skipContext);
				return function != null && function.IsConstant();
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Each call builds a new object for the listed names. The aggregates receive true when a
		/// table is present. Any other name becomes a kind 1 global lookup, which may return null.
		/// </summary>
		private static IExpression CreateLocalFunction(IQueryBuilder builder, string name, bool noTable)
		{
			if (StringHelper.EqualsIgnoreCase(name, "CAST"))
			{
				return new CastFunction();
			}
			if (StringHelper.EqualsIgnoreCase(name, "CASE"))
			{
				return new CaseFunction();
			}
			if (StringHelper.EqualsIgnoreCase(name, "ISNULL"))
			{
				return new IsNullFunction2();
			}
			if (StringHelper.EqualsIgnoreCase(name, "COUNT"))
			{
				return new CountAggregate2(!noTable);
			}
			if (StringHelper.EqualsIgnoreCase(name, "COUNT_BIG"))
			{
				return new CountBigAggregate(!noTable);
			}
			if (StringHelper.EqualsIgnoreCase(name, "SUM"))
			{
				return new SumFunction(!noTable);
			}
			if (StringHelper.EqualsIgnoreCase(name, "AVG"))
			{
				return new AverageAggregate(!noTable);
			}
			if (StringHelper.EqualsIgnoreCase(name, "MIN"))
			{
				return new MinAggregate(!noTable);
			}
			if (StringHelper.EqualsIgnoreCase(name, "MAX"))
			{
				return new MaxAggregate(!noTable);
			}
			if (StringHelper.EqualsIgnoreCase(name, "STRING_AGG"))
			{
				return new StringAggAggregate(!noTable);
			}
			return builder.BuildParameter(name, 1, null);
		}

		/// <summary>
		/// Never returns null. Fixed names get nullable BuiltInFunctions or the constant forms of
		/// the special functions. Any other name gets a BuiltInFunction accepting 0 to 255
		/// arguments. Its type comes from CountArgs of a global entry with that name, unless that
		/// value is -99.
		/// </summary>
		public static IExpression CreateDefaultFunction(string name)
		{
			if (StringHelper.EqualsIgnoreCase(name, "SUM"))
			{
				return new BuiltInFunction("SUM", -99, 1, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "AVG"))
			{
				return new BuiltInFunction("AVG", -99, 1, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "MIN"))
			{
				return new BuiltInFunction("MIN", -99, 1, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "MAX"))
			{
				return new BuiltInFunction("MAX", -99, 1, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "COUNT"))
			{
				return new BuiltInFunction("COUNT", 11, 0, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "COUNT_BIG"))
			{
				return new BuiltInFunction("COUNT_BIG", 12, 1, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "COUNT_DISTINCT"))
			{
				return new BuiltInFunction("COUNT_DISTINCT", 11, 1, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "STRING_AGG"))
			{
				return new BuiltInFunction("STRING_AGG", 16, 1, 1, true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "CASE"))
			{
				return new CaseFunction(true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "CAST"))
			{
				return new CastFunction(true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "EXPR"))
			{
				return new ExpressionFunction(true);
			}
			if (StringHelper.EqualsIgnoreCase(name, "ISNULL"))
			{
				return new IsNullFunction2(true);
			}
			int dataType = -99;
			if (globalFunctions.ContainsKey(name))
			{
				IExpression known = globalFunctions.GetValue22(name);
				if (known != null && known.CountArgs(null) != -99)
				{
					dataType = known.CountArgs(null);
				}
			}
			return new BuiltInFunction(name, dataType, 0, 255);
		}

		/// <summary>
		/// Filled lazily by LoadFunctionCache and never cleared afterwards.
		/// </summary>
		private PropertyDictionary<string, IExpression> functionCache;
		private PropertyDictionary<string, IExpression> userFunctions;
		private PropertyDictionary<string, IExpression> registeredFunctions;
		/// <summary>
		/// Null unless the resolver was created by WithScope.
		/// </summary>
		private QueryNode scope;
		private readonly ConnectionBase connection;
		private IQueryBuilder innerBuilder;
		private string precedenceMode;
		private bool rewriteEnabled;
		/// <summary>
		/// Keys compare ignoring case, so lookups with mixed-case names still match.
		/// </summary>
		private static ComparerSortedMap<string, IExpression> globalFunctions;
		private static ResultList<IExpression> constantFunctions;
		private bool includeRegistered = true;
	}

	/// <summary>
	/// Stores the connection host handle and leaves all four IQueryBuilder members to subclasses.
	/// </summary>
	internal abstract class FunctionResolverBase : IQueryBuilder, IHandleProvider
	{
		public void SetHandle(IConnectionHost handle)
		{
			owner = handle;
		}

		public IConnectionHost GetHandle()
		{
			return owner;
		}

		protected internal IConnectionHost owner;

		protected FunctionResolverBase()
		{
		}

		public abstract void Append(IExpression function);
		public abstract bool Process(SelectQuery query, AliasedColumn column, bool skipContext);
		public abstract IExpression BuildParameter(string name, int kind, string mode);
		public abstract IExpression BuildQuery(AliasedColumn column, bool skipContext);
	}

	/// <summary>
	/// Expects exactly two arguments. The constant flag is false from the parameterless constructor
	/// and true when CreateDefaultFunction builds it.
	/// </summary>
	internal sealed class IsNullFunction2 : ScalarFunctionBase
	{
		private bool isConstant;

		public IsNullFunction2() : this(false)
		{
		}

		public IsNullFunction2(bool isConstant) : base("ISNULL", -99, 2, 2)
		{
			this.isConstant = isConstant;
		}

		/// <summary>
		/// An argument counts as missing when it is null or formats to empty text. Example: ("", 5)
		/// returns 5. The chosen value is converted to the metadata's type and size when the
		/// context supplies metadata.
		/// </summary>
		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			object value = null;
			if (args[0] != null && ScalarFunctionBase.Converter.FormatValue(args[0], null).Length > 0)
			{
				value = args[0];
			}
			else
			{
				value = args[1];
			}
			TypeDescriptor metadata = context.GetMetadata();
			if (metadata != null)
			{
				return ScalarFunctionBase.Converter.ConvertTo(value, metadata.DataType, metadata.Size, null);
			}
			return value;
		}

		/// <summary>
		/// The result type defaults to 16. Row info of the first argument wins. Otherwise the first
		/// argument's column info decides, unless its value kind is Null and a second argument
		/// exists, in which case the second argument's type is used.
		/// </summary>
		public override IResultInfo Simplify(IResultInfo[] args)
		{
			int dataType = 16;
			if (args.Length > 0)
			{
				if (args[0].GetRowInfo() != null)
				{
					dataType = args[0].GetRowInfo().GetDataType();
				}
				else if (args[0].GetColumnInfo() != null)
				{
					if (args[0].GetColumnInfo().GetValueKind() == ValueKind.Null && args.Length > 1)
					{
						dataType = (args[1].GetRowInfo() != null) ? args[1].GetRowInfo().GetDataType() : args[1].GetColumnInfo().GetDataType();
					}
					else
					{
						dataType = args[0].GetColumnInfo().GetDataType();
					}
				}
			}
			return new ColumnResultInfo(new ColumnInfo3(-1, "", "", "", "", GetText(), GetText(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public override bool IsConstant()
		{
			return isConstant;
		}

		public override bool IsGrouped()
		{
			return true;
		}
	}

	/// <summary>
	/// A placeholder whose Invoke always yields null. Because IsConstant is always true, kind 1
	/// lookups in BuildParameter reject it when it comes from the user or registered dictionaries.
	/// </summary>
	internal sealed class BuiltInFunction : SqlFunctionBase
	{
		private bool isNullable;

		public BuiltInFunction(string name, int dataType, int minArgs, int maxArgs) : this(name, dataType, minArgs, maxArgs, false)
		{
		}

		public BuiltInFunction(string name, int dataType, int minArgs, int maxArgs, bool isNullable) : base(name, dataType, minArgs, maxArgs)
		{
			this.isNullable = isNullable;
		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			return null;
		}

		public override bool IsConstant()
		{
			return true;
		}

		public override bool IsNullable()
		{
			return isNullable;
		}
	}

	internal sealed class SumFunction : AggregateFunctionBase
	{
		public SumFunction(bool pushDown) : base("SUM", -99, pushDown)
		{
		}

		/// <summary>
		/// Returns the first argument unchanged, or null when there are none; no summing happens
		/// here.
		/// </summary>
		public override object Invoke(ProviderContext context, object[] args)
		{
			if (args == null || !(args.Length > 0))
			{
				return null;
			}
			return args[0];
		}
	}

	/// <summary>
	/// Subclasses supply item names and ordering. The name index maps lookup keys to positions.
	/// Items with empty names are left out, and a later item overwrites an earlier one with the
	/// same key.
	/// </summary>
	internal abstract class NamedItemList<TItem>
	{
		public abstract int CompareItems(TItem first, TItem second);

		protected internal NamedItemList(TItem[] items)
		{
			this.Items = new ResultList<TItem>();
			foreach (TItem item in items)
			{
				this.Items.Add(item);
			}
		}

		public int Count()
		{
			return this.Items.GetCount();
		}

		public void Sort()
		{
			this.Items.Sort(new Comparison<TItem>(CompareItems));
		}

		/// <summary>
		/// Keeps only the items that satisfy every rule and drops the rest; null or empty rules
		/// leave the list untouched. The index is cleared only when the count changed.
		/// </summary>
		public void RemoveMatchingRules(ResultList<RestrictionValue> rules)
		{
			if (rules == null || !(rules.GetCount() > 0))
			{
				return;
			}
			ResultList<TItem> matching = new ResultList<TItem>();
			foreach (TItem item in this.Items)
			{
				bool matchesAll = true;
				foreach (RestrictionValue rule in rules)
				{
					if (!this.MatchesRule(item, rule.Kind, rule.Value, rule.Field))
					{
						matchesAll = false;
						break;
					}
				}
				if (matchesAll)
				{
					matching.Add(item);
				}
			}
			if (matching.GetCount() != this.Items.GetCount())
			{
				this.Items = matching;
				this.InvalidateIndex();
			}
		}

		public void RemoveMatching(int kind, string value)
		{
			RemoveMatchingItems(kind, value, null);
		}

		/// <summary>
		/// Keeps only the items that match, with null treated as "". Example: kind 2 with "ab"
		/// keeps names starting with "ab", ignoring case.
		/// </summary>
		public void RemoveMatchingItems(int kind, string value, string field)
		{
			if (value == null)
			{
				value = "";
			}
			ResultList<TItem> matching = new ResultList<TItem>();
			foreach (TItem item in this.Items)
			{
				if (this.MatchesRule(item, kind, value, field))
				{
					matching.Add(item);
				}
			}
			if (matching.GetCount() != this.Items.GetCount())
			{
				this.Items = matching;
				this.InvalidateIndex();
			}
		}

		public void AddRange(NamedItemList<TItem> source)
		{
			AddRangeNamed(source, (string)null);
		}

		/// <summary>
		/// With a name, only that single item is copied, and only if the source has it; without
		/// one, the whole source list is appended.
		/// </summary>
		public void AddRangeNamed(NamedItemList<TItem> source, string name)
		{
			if (name != null)
			{
				if (source.ContainsName(name))
				{
					this.Items.Add(source.GetItemByName(name));
					nameIndex = null;
				}
			}
			else
			{
				this.Items.AddRange((ICollection<TItem>)source.Items);
				nameIndex = null;
			}
		}

		/// <summary>
		/// The index is cleared even when no items were added.
		/// </summary>
		public void AddItems(TItem[] items)
		{
			if (items != null && items.Length > 0)
			{
				foreach (TItem item in items)
				{
					this.Items.Add(item);
				}
			}
			nameIndex = null;
		}

		public void AddItem(TItem item)
		{
			this.Items.Add(item);
			nameIndex = null;
		}

		public void RemoveItem(TItem item)
		{
			this.Items.Remove(item);
			nameIndex = null;
		}

		/// <summary>
		/// The ExtraInfo accessors always throw InvalidOperation unless a subclass overrides them.
		/// </summary>
		public virtual string GetExtraInfoAt(int index, string key)
		{
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "ExtraInfo is not implemented on ColumnCollection", new object[0]);
		}

		public virtual string GetExtraInfoByName(string name, string key)
		{
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "ExtraInfo is not implemented on ColumnCollection", new object[0]);
		}

		public virtual string[] GetExtraInfoArrayAt(int index, string key)
		{
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "ExtraInfo is not implemented on ColumnCollection", new object[0]);
		}

		public virtual string[] GetExtraInfoArrayByName(string name)
		{
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "ExtraInfo is not implemented on ColumnCollection", new object[0]);
		}

		/// <summary>
		/// A null name is looked up as "", and any exception during lookup yields false.
		/// </summary>
		public bool ContainsName(string name)
		{
			try
			{
				BuildIndex();
				string key = name == null ? "" : StringUtil2.ToLookupKey(name);
				return nameIndex.ContainsKey((object)key);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void InvalidateIndex()
		{
			nameIndex = null;
		}

		public bool IsEmpty()
		{
			return this.Items == null || !(this.Items.GetCount() > 0);
		}

		/// <summary>
		/// Returns the default value only if an override of ThrowIndexOutOfRange returns without
		/// throwing.
		/// </summary>
		public TItem GetItemAt(int index)
		{
			if (index > -1 && index < this.Items.GetCount())
			{
				return this.Items.GetAt(index);
			}
			ThrowIndexOutOfRange(index);
			return default(TItem);
		}

		public void SetItemAt(int index, TItem item)
		{
			if (index > -1 && index < this.Items.GetCount())
			{
				this.Items.SetAt(index, item);
			}
			else
			{
				ThrowIndexOutOfRange(index);
			}
		}

		public int IndexOfItem(TItem item)
		{
			return this.Items.IndexOf(item);
		}

		/// <summary>
		/// Returns the live list; callers that change it directly must call InvalidateIndex, since
		/// nothing else clears the name index.
		/// </summary>
		public ResultList<TItem> GetItems()
		{
			return this.Items;
		}

		protected internal virtual void ThrowIndexOutOfRange(int index)
		{
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "The {0} {1} out of range", new object[] { "index", index });
		}

		protected internal virtual void ThrowKeyNotFound(string name)
		{
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "The key [{0}] does not exist.", new object[] { name });
		}

		protected internal virtual string GetItemField(TItem item, string field)
		{
			return null;
		}

		/// <summary>
		/// A miss goes through ThrowKeyNotFound, which throws unless overridden.
		/// </summary>
		public TItem GetItemByName(string name)
		{
			BuildIndex();
			string key = name == null ? "" : StringUtil2.ToLookupKey(name);
			if (nameIndex.ContainsKey((object)key))
			{
				int index = nameIndex.Get(key);
				return this.Items.GetAt(index);
			}
			ThrowKeyNotFound(name);
			return default(TItem);
		}

		/// <summary>
		/// Null sorts before any non-null name, and two nulls are equal. Otherwise the sort keys
		/// are compared with string.CompareTo.
		/// </summary>
		protected internal int CompareNames(string first, string second)
		{
			first = first == null ? null : StringUtil2.ToSortKey(first);
			second = second == null ? null : StringUtil2.ToSortKey(second);
			if (first != null)
			{
				if (second == null)
				{
					return 1;
				}
				return first.CompareTo(second);
			}
			if (second == null)
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Kind 0 matches everything. Kinds 1 to 4 are equals, starts-with, ends-with and contains,
		/// all ignoring case. Kind 5 treats value as a Like pattern. Kind 6 is not-equal, and a
		/// null text counts as a match. Unknown kinds never match. With a field given, the compared
		/// text comes from GetItemField.
		/// </summary>
		protected internal virtual bool MatchesRule(TItem item, int kind, string value, string field)
		{
			string text;
			if (kind == 0)
			{
				return true;
			}
			if (kind == 1)
			{
				text = field == null ? GetItemName(item) : GetItemField(item, field);
				return text != null && StringHelper.EqualsIgnoreCase(text, value);
			}
			if (kind == 2)
			{
				text = field == null ? GetItemName(item) : GetItemField(item, field);
				return StringUtil2.StartsWith(text, value, true);
			}
			if (kind == 3)
			{
				text = field == null ? GetItemName(item) : GetItemField(item, field);
				return StringUtil2.EndsWith(text, value, true);
			}
			if (kind == 4)
			{
				text = field == null ? GetItemName(item) : GetItemField(item, field);
				return StringUtil2.Contains(text, value, true);
			}
			if (kind == 5)
			{
				text = field == null ? GetItemName(item) : GetItemField(item, field);
				return StringUtil2.Like(value, text);
			}
			if (kind == 6)
			{
				text = field == null ? GetItemName(item) : GetItemField(item, field);
				return text == null || !StringHelper.EqualsIgnoreCase(text, value);
			}
			return false;
		}

		protected internal abstract string GetItemName(TItem item);

		/// <summary>
		/// Rebuilt only after a mutation or InvalidateIndex has cleared it.
		/// </summary>
		private void BuildIndex()
		{
			if (nameIndex != null)
			{
				return;
			}
			nameIndex = new PropertyDictionary<string, int>();
			int index = -1;
			foreach (TItem item in this.Items)
			{
				index++;
				string name = GetItemName(item);
				if (!StringUtil2.IsNullOrEmpty(name))
				{
					nameIndex.Set(StringUtil2.ToLookupKey(name), index);
				}
			}
		}

		protected internal ResultList<TItem> Items;
		private PropertyDictionary<string, int> nameIndex;
	}

	/// <summary>
	/// Items are named by catalog name; GetItemField knows only the "CatalogName" field and returns
	/// "" for any other.
	/// </summary>
	internal class ColumnCollection : NamedItemList<CatalogInfo>
	{
		public ColumnCollection(CatalogInfo[] items) : base(items)
		{
		}

		public ColumnCollection() : base(new CatalogInfo[0])
		{
		}

		public CatalogInfo GetColumnAt(int index)
		{
			return GetItemAt(index);
		}

		public CatalogInfo[] ToArray()
		{
			return this.Items.ToArray();
		}

		/// <summary>
		/// A linear, case-insensitive search. Items that throw while being read are skipped, and -1
		/// means no match.
		/// </summary>
		public int IndexOfColumn(string name)
		{
			int count = this.Count();
			for (int index = 0; index < count; index++)
			{
				try
				{
					CatalogInfo column = GetColumnAt(index);
					if (StringUtil2.EqualsIgnoreCase(name, column.GetCatalogName()))
					{
						return index;
					}
				}
				catch (Exception)
				{
				}
			}
			return -1;
		}

		/// <summary>
		/// Null items sort before non-null ones, and two nulls compare equal.
		/// </summary>
		public override int CompareItems(CatalogInfo first, CatalogInfo second)
		{
			if (first != null)
			{
				if (second != null)
				{
					return this.CompareNames(first.GetCatalogName(), second.GetCatalogName());
				}
				return 1;
			}
			if (second != null)
			{
				return -1;
			}
			return 0;
		}

		protected internal override string GetItemName(CatalogInfo item)
		{
			return item.GetCatalogName();
		}

		protected internal override string GetItemField(CatalogInfo item, string field)
		{
			if (StringUtil2.EqualsIgnoreCase("CatalogName", field))
			{
				return item.GetCatalogName();
			}
			return "";
		}
	}
}
