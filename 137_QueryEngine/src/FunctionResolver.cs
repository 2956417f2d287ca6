/*
 * Resolves function names in queries to FunctionResult objects. It asks the session's delegate
 * ICommandFactory first, then a static builtin catalog, a lazily built configured set,
 * user-registered functions and local functions. FindFunction's kind picks the order: 1 searches
 * builtins, 2 searches configured functions and may build one by name depending on mode, and 0
 * orders builtins and configured functions by the precedence mode. EvaluateFunction chooses
 * between a native, full or builtin function for an aggregate term, using CanUseFullFunction's
 * recursive checks. Resolvers made from a parent or by WithScope share the user and local tables
 * with their source.
 */
using System;

namespace QueryEngine
{
	internal sealed class FunctionResolver : ICommandFactory
	{
		/// <summary>
		/// Static and shared by every instance; filled by the static constructor, and a later
		/// RegisterBuiltins call replaces the whole map.
		/// </summary>
		private static ComparableSortedMap<string, FunctionResult> builtinFunctions;

		private static ItemList<FunctionResult> registeredFunctions;

		/// <summary>
		/// Per-instance cache built on the first GetAllFunctions call and never rebuilt, so later
		/// option changes are not picked up.
		/// </summary>
		private SyncHashtable<string, FunctionResult> allFunctions;

		private SyncHashtable<string, FunctionResult> userFunctions;

		private SyncHashtable<string, FunctionResult> localFunctions;

		private DbObject scope;

		private ISessionContext context;

		private ICommandFactory delegateFactory;

		private string precedenceMode;

		private bool compatMode;

		/// <summary>
		/// When false, FindFunction skips local functions, which also hides them from
		/// AddLocalFunction's duplicate check.
		/// </summary>
		private bool includeLocalFunctions = true;

		public FunctionResolver(ISessionContext sessionContext)
			: this(sessionContext, (FunctionResolver)null)
		{
		}

		/// <summary>
		/// Creates the parent's user and local tables if missing and stores the same instances
		/// here, so registrations through either resolver are seen by both.
		/// </summary>
		public FunctionResolver(ISessionContext sessionContext, FunctionResolver parent)
		{
			context = sessionContext;
			if (parent != null)
			{
				localFunctions = parent.localFunctions ?? (parent.localFunctions = new SyncHashtable<string, FunctionResult>());
				userFunctions = parent.userFunctions ?? (parent.userFunctions = new SyncHashtable<string, FunctionResult>());
			}
		}

		public void LoadSettings()
		{
			// Until this runs, delegateFactory and precedenceMode are null and compatMode is
			// false.
			delegateFactory = (ICommandFactory)context.GetProvider(typeof(ICommandFactory));
			precedenceMode = context.GetOptionTextOrDefault((ConnectionOption)127, "WithoutPrecedence");
			compatMode = context.GetOptionBool((ConnectionOption)151, false);
		}

		public FunctionResolver WithScope(DbObject newScope)
		{
			// The new resolver reloads settings and shares the user and local tables by reference,
			// but starts with an empty allFunctions cache.
			FunctionResolver resolver = new FunctionResolver(context);
			resolver.LoadSettings();
			resolver.userFunctions = userFunctions;
			resolver.localFunctions = localFunctions;
			resolver.includeLocalFunctions = includeLocalFunctions;
			resolver.scope = newScope;
			FunctionResolver result = resolver;
			return result;
		}

		public void RegisterUserFunction(FunctionResult function)
		{
			checked
			{
				// Skipped when the function is null or StringUtil.wF(name) is true. Keys are
				// upper-cased, so "sum" and "SUM" share one entry and the later registration
				// replaces the earlier one.
				string name = (function != null) ? function.GetName() : null;
				if (!StringUtil.wF(name))
				{
					string text = name.ToUpper();
					if (userFunctions == null)
					{
						userFunctions = new SyncHashtable<string, FunctionResult>();
					}
					userFunctions.Put(text, function);
				}
			}
		}

		public void SetIncludeLocalFunctions(bool include)
		{
			includeLocalFunctions = include;
		}

		public FunctionResult FindFunction(string name, int kind, string mode)
		{
			checked
			{
				if (mode == null)
				{
					mode = precedenceMode;
				}
				FunctionResult result = null;
				// A delegate result wins outright; a delegate exception is swallowed and lookup
				// continues locally.
				if (delegateFactory != null)
				{
					try
					{
						result = delegateFactory.FindFunction(name, kind, mode);
						if (result != null)
						{
							return result;
						}
					}
					catch (Exception)
					{
					}
				}
				SyncHashtable<string, FunctionResult> configured = GetAllFunctions();
				string key = name.ToUpper();
				// Kind 1 consults builtins only.
				if (kind == 1)
				{
					if (builtinFunctions.ContainsKey(key))
					{
						return builtinFunctions.GetValue22(key);
					}
				}
				else if (kind == 2)
				{
					// Kind 2 checks configured functions. Mode "FullFunction" then always builds
					// one by name, while "UnregisteredFunction" builds one only when the name is
					// not a builtin.
					if (configured.ContainsKey(key))
					{
						return configured.Get(key);
					}
					if (StringUtil.Ay("FullFunction", mode))
					{
						return CreateFunctionByName(name);
					}
					if (StringUtil.Ay("UnregisteredFunction", mode) && !builtinFunctions.ContainsKey(key))
					{
						return CreateFunctionByName(name);
					}
				}
				else if (kind == 0)
				{
					// Kind 0: "WithoutPrecedence" tries builtins then configured, "Disable" tries
					// builtins only, and any other mode tries configured then builtins.
					if (StringUtil.Ay("WithoutPrecedence", mode))
					{
						if (builtinFunctions.ContainsKey(key))
						{
							return builtinFunctions.GetValue22(key);
						}
						if (configured.ContainsKey(key))
						{
							return configured.Get(key);
						}
					}
					else if (StringUtil.Ay("Disable", mode))
					{
						if (builtinFunctions.ContainsKey(key))
						{
							return builtinFunctions.GetValue22(key);
						}
					}
					else
					{
						if (configured.ContainsKey(key))
						{
							return configured.Get(key);
						}
						if (builtinFunctions.ContainsKey(key))
						{
							return builtinFunctions.GetValue22(key);
						}
					}
				}
				// Fallback for all kinds: user functions take priority over local ones with the
				// same upper-cased name.
				if (userFunctions != null && userFunctions.ContainsKey(key))
				{
					result = userFunctions.Get(key);
				}
				if (result == null && includeLocalFunctions && localFunctions != null && localFunctions.ContainsKey(key))
				{
					result = localFunctions.Get(key);
				}
				// For kind 1, a deterministic user or local match is discarded and null is
				// returned.
				if (result != null && kind == 1 && result.IsDeterministic())
				{
					return null;
				}
				return result;
			}
		}

		public FunctionResult ResolveFunction(AggregateTerm function)
		{
			checked
			{
				if (delegateFactory != null)
				{
					FunctionResult resolved = delegateFactory.ResolveFunction(function);
					if (resolved != null)
					{
						return resolved;
					}
				}
				// Without a delegate result, evaluation uses this resolver, a new command builder,
				// this instance's scope and its precedence mode.
				return EvaluateFunction(this, context.CreateCommandBuilder(), scope, function, precedenceMode);
			}
		}

		public void AddLocalFunction(FunctionResult function)
		{
			checked
			{
				string name = (function != null) ? function.GetName() : null;
				if (!StringUtil.wF(name))
				{
					string name2 = name.ToUpper();
					// The duplicate check uses kind 0 lookup, so a name already known to the
					// delegate, builtins, configured, user or visible local functions throws a
					// CdcException in category "Functions".
					if (FindFunction(name, 0, precedenceMode) != null)
					{
						string category = "Functions";
						string s = "The function '{0}' already exists.";
						object[] array = new object[1];
						array[0] = name;
						throw new CdcException(category, ErrorFactory2.x(s, array));
					}
					if (localFunctions == null)
					{
						localFunctions = new SyncHashtable<string, FunctionResult>();
					}
					localFunctions.Put(name2, function);
				}
			}
		}

		public SyncHashtable<string, FunctionResult> GetAllFunctions()
		{
			checked
			{
				if (allFunctions == null)
				{
					allFunctions = new SyncHashtable<string, FunctionResult>();
					// Names come from a list option; each is upper-cased and only its first
					// occurrence is built with CreateFunctionByName. Registered functions added
					// afterwards replace configured entries with the same name.
					string[] names = context.GetOptionListOrDefault((ConnectionOption)118, null);
					int i = 0;
					while (true)
					{
						if (names != null && i < names.Length)
						{
							string text = names[i].ToUpper();
							if (!allFunctions.ContainsKey(text))
							{
								allFunctions.Put(text, CreateFunctionByName(text));
							}
							i++;
							continue;
						}
						break;
					}
					if (registeredFunctions != null)
					{
						int j = 0;
						while (true)
						{
							if (j < registeredFunctions.CountItems())
							{
								FunctionResult function = registeredFunctions.GetAt(j);
								if (function != null)
								{
									string name = function.GetName();
									if (!StringUtil.wF(name))
									{
										allFunctions.Put(name.ToUpper(), function);
									}
								}
								j++;
								continue;
							}
							break;
						}
					}
				}
				return allFunctions;
			}
		}

		public bool HasResult(TableInfo table, AggregateTerm function)
		{
			checked
			{
				if (delegateFactory != null && delegateFactory.HasResult(table, function))
				{
					return true;
				}
				// Any exception while resolving counts as no result.
				try
				{
					FunctionResult resolved = ResolveFunction(function);
					return resolved != null && resolved.IsDeterministic();
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		public bool IsCompatMode()
		{
			checked
			{
				bool result = compatMode;
				return result;
			}
		}

		public static FunctionResult EvaluateFunction(FunctionResolver resolver, ITransactionScope transaction, DbObject target, AggregateTerm function, string mode)
		{
			checked
			{
				string name = function.e();
				bool forceFunctions = OperationRegistry.OptionMap.I((ConnectionOption)142, false);
				// True when there is no target, target.fu() is null, or IdentifierValidator.g
				// returns true for the table's A() value.
				bool noSourceTable = target == null || target.fu() == null || IdentifierValidator.g(target.fu().A());
				FunctionResult result = null;
				// "Disable" mode bypasses lookup rules and returns a native implementation.
				if (mode != null && LikeMatcher.M(mode, "Disable"))
				{
					return CreateNativeFunction(resolver, name, noSourceTable);
				}
				// Full-function mode applies only with a source table or when the forcing option
				// is on. Lookup failures are swallowed and replaced by a function built from the
				// name.
				if (mode != null && LikeMatcher.M(mode, "FullFunction") && (!noSourceTable || forceFunctions))
				{
					try
					{
						result = resolver.FindFunction(name, 2, null);
					}
					catch (Exception)
					{
					}
					if (result == null)
					{
						result = CreateFunctionByName(name);
					}
				}
				else
				{
					// Otherwise kind 2 is used when the term qualifies for a full function and
					// kind 1 when it does not. "UnregisteredFunction" mode then supplies an
					// upper-cased placeholder for an unresolved name.
					if (CanUseFullFunction(resolver, transaction, target, function))
					{
						result = resolver.FindFunction(name, 2, null);
					}
					else
					{
						result = resolver.FindFunction(name, 1, null);
					}
					if (result == null && mode != null && LikeMatcher.M(mode, "UnregisteredFunction") && (!noSourceTable || forceFunctions))
					{
						result = new SimpleFunction(name.ToUpper(), -99, 0, 1000);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// False for a known non-deterministic function and true at once for a known aggregate.
		/// Otherwise it is false when the projection contains the term or an argument conflicts,
		/// and true only if every nested aggregate child also qualifies.
		/// </summary>
		private static bool CanUseFullFunction(FunctionResolver resolver, ITransactionScope transaction, DbObject target, AggregateTerm function)
		{
			string text = function.e();
			FunctionResult known = resolver.FindFunction(text, 0, null);
			if (known != null)
			{
				if (!known.IsDeterministic())
				{
					return false;
				}
				if (known.IsAggregate())
				{
					return true;
				}
			}
			ItemList<object> projection = null;
			if (target != null)
			{
				projection = transaction.ValidateRequest(new DbRequest(new CommandParameter(target), 1)).Ki();
			}
			if ((projection != null && projection.Contains(function)) || HasConflictingReference(resolver, function, projection, resolver.IsCompatMode()))
			{
				return false;
			}
			IExpressionEnumerator<Expr> children = function.V().fr();
			try
			{
				while (children.MoveNext())
				{
					Expr child = children.Current;
					if (child is AggregateTerm && !CanUseFullFunction(resolver, transaction, target, (AggregateTerm)(object)child))
					{
						return false;
					}
				}
			}
			finally
			{
				// The child enumerator is disposed even when an early return leaves the loop.
				if (children != null)
				{
					((IDisposable)children).Dispose();
				}
			}
			return true;
		}

		/// <summary>
		/// Only column arguments are inspected. Outside compat mode, two columns from differently
		/// named tables conflict; with columns from T1 and T2 the result is true. Otherwise a
		/// conflict is a column whose table matches a ProjectionItem's table, or whose column set
		/// string equals a projection entry's string.
		/// </summary>
		private static bool HasConflictingReference(ICommandFactory factory, AggregateTerm function, ItemList<object> projection, bool compat)
		{
			string tableName = null;
			NodeList<Expr> arguments = function.V();
			for (int i = 0; i < arguments.fv(); i++)
			{
				Expr argument = arguments.A(i);
				if (argument is ColumnExpression)
				{
					ColumnExpression column = (ColumnExpression)(object)argument;
					TableInfo table = column.fv();
					ColumnSet columns = null;
					if (table != null)
					{
						columns = table.L();
						if (!compat)
						{
							if (tableName != null)
							{
								if (!StringUtil.Ay(tableName, table.C()))
								{
									return true;
								}
							}
							else
							{
								tableName = table.C();
							}
						}
					}
					if (projection != null)
					{
						for (int j = 0; j < projection.CountItems(); j++)
						{
							if (projection.GetAt(j) is ProjectionItem)
							{
								ProjectionItem item = (ProjectionItem)projection.GetAt(j);
								if (table != null && StringUtil.Ay(table.C(), item.U().C()))
								{
									return true;
								}
							}
							else if (columns != null && columns.ToString().Equals(projection.GetAt(j).ToString()))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		private static FunctionResult CreateNativeFunction(ICommandFactory factory, string name, bool noSourceTable)
		{
			checked
			{
				// Names are tested with LikeMatcher.M in this order. Aggregate implementations
				// receive whether a source table exists, and unmatched names fall back to a kind 1
				// lookup.
				if (LikeMatcher.M(name, "CAST"))
				{
					return new CastFunction();
				}
				if (LikeMatcher.M(name, "CASE"))
				{
					return new CaseFunction();
				}
				if (LikeMatcher.M(name, "ISNULL"))
				{
					return new IsNullFunction();
				}
				if (LikeMatcher.M(name, "COUNT"))
				{
					return new CountFunction(!noSourceTable);
				}
				if (LikeMatcher.M(name, "COUNT_BIG"))
				{
					return new CountBigFunction(!noSourceTable);
				}
				if (LikeMatcher.M(name, "SUM"))
				{
					return new SumFunction(!noSourceTable);
				}
				if (LikeMatcher.M(name, "AVG"))
				{
					return new AvgFunction(!noSourceTable);
				}
				if (LikeMatcher.M(name, "MIN"))
				{
					return new MinFunction(!noSourceTable);
				}
				if (LikeMatcher.M(name, "MAX"))
				{
					return new MaxFunction(!noSourceTable);
				}
				if (LikeMatcher.M(name, "STRING_AGG"))
				{
					return new StringAggFunction(!noSourceTable);
				}
				return factory.FindFunction(name, 1, null);
			}
		}

		public static FunctionResult CreateFunctionByName(string name)
		{
			checked
			{
				if (LikeMatcher.M(name, "SUM"))
				{
					return new SimpleFunction("SUM", -99, 1, 1, true);
				}
				if (LikeMatcher.M(name, "AVG"))
				{
					return new SimpleFunction("AVG", -99, 1, 1, true);
				}
				if (LikeMatcher.M(name, "MIN"))
				{
					return new SimpleFunction("MIN", -99, 1, 1, true);
				}
				if (LikeMatcher.M(name, "MAX"))
				{
					return new SimpleFunction("MAX", -99, 1, 1, true);
				}
				if (LikeMatcher.M(name, "COUNT"))
				{
					return new SimpleFunction("COUNT", 11, 0, 1, true);
				}
				if (LikeMatcher.M(name, "COUNT_BIG"))
				{
					return new SimpleFunction("COUNT_BIG", 12, 1, 1, true);
				}
				if (LikeMatcher.M(name, "COUNT_DISTINCT"))
				{
					return new SimpleFunction("COUNT_DISTINCT", 11, 1, 1, true);
				}
				if (LikeMatcher.M(name, "STRING_AGG"))
				{
					return new SimpleFunction("STRING_AGG", 16, 1, 1, true);
				}
				if (LikeMatcher.M(name, "CASE"))
				{
					return new CaseFunction(true);
				}
				if (LikeMatcher.M(name, "CAST"))
				{
					return new CastFunction(true);
				}
				if (LikeMatcher.M(name, "EXPR"))
				{
					return new ExprFunction(true);
				}
				if (LikeMatcher.M(name, "ISNULL"))
				{
					return new IsNullFunction(true);
				}
				// For other names, the builtin entry's argument count is reused when it is known;
				// otherwise -99 stays. The name is looked up exactly as passed, without
				// upper-casing.
				int argumentCount = -99;
				if (builtinFunctions.ContainsKey(name))
				{
					FunctionResult builtin = builtinFunctions.GetValue22(name);
					if (builtin != null && builtin.GetArgumentCount() != -99)
					{
						argumentCount = builtin.GetArgumentCount();
					}
				}
				return new SimpleFunction(name, argumentCount, 0, 255);
			}
		}

		static FunctionResolver()
		{
			RegisterBuiltins();
		}

		public static void RegisterBuiltins()
		{
			// Starts from the catalog CatalogFactory.A() returns, then replaces five entries with
			// this resolver's own implementations.
			builtinFunctions = CatalogFactory.A();
			builtinFunctions.Replace22("CASE", new CaseFunction());
			builtinFunctions.Replace22("CAST", new CastFunction());
			builtinFunctions.Replace22("ISNULL", new IsNullFunction());
			builtinFunctions.Replace22("SCOPE_IDENTITY", new ScopeIdentityFunction());
			builtinFunctions.Replace22("SYSTEM_VARIABLE", new RowCountFunction());
		}
	}
}
