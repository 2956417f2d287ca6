/*
 * Maps SQL function names to IFormatProvider2 implementations and decides which one a function
 * call resolves to. FindFunction asks the session's ITypeResolver first, then, by kind and
 * precedence mode, the static builtinFunctions map and a per-instance cache seeded from the
 * ServerFunctions option and registeredBuiltins. It checks the local and user maps last; parent,
 * child and ForScope registries share those maps by reference. ResolveCall combines these lookups
 * with the Disable, FullFunction and UnregisteredFunction modes and with CanPushDown, which checks
 * a call's column references through a validated query. Every key is stored upper-cased.
 */
namespace DataProviderSettings
{
	using System;

	internal sealed class SqlFunctionRegistry : ITypeResolver
	{
		/// <summary>
		/// Filled by RegisterBuiltins from the static constructor; calling RegisterBuiltins again
		/// replaces the map and loses entries added by RegisterBuiltin.
		/// </summary>
		private static KeyValueMap<string, IFormatProvider2> builtinFunctions;

		/// <summary>
		/// Holds registered functions whose xj() is true; they never enter builtinFunctions. They
		/// are copied into an instance cache only when that cache is first built, so caches built
		/// earlier miss later registrations.
		/// </summary>
		private static ItemList<IFormatProvider2> registeredBuiltins;

		private KeyValueMap<string, IFormatProvider2> functionCache;

		/// <summary>
		/// localFunctions and userFunctions may be the same map instances as in a parent or
		/// ForScope copy, so additions through one registry are visible to the others.
		/// </summary>
		private KeyValueMap<string, IFormatProvider2> localFunctions;

		private KeyValueMap<string, IFormatProvider2> userFunctions;

		private CommandBase scope;

		private ISession session;

		private ITypeResolver outerResolver;

		/// <summary>
		/// Read from the FunctionPrecedence option, default WithoutPrecedence, when the registry is
		/// created; FindFunction uses it when a caller passes a null mode.
		/// </summary>
		private string precedenceMode;

		/// <summary>
		/// Gates only the userFunctions step in FindFunction; the outerResolver lookup runs
		/// regardless.
		/// </summary>
		private bool useOuterLookup = true;

		static SqlFunctionRegistry()
		{
			SqlFunctionRegistry.RegisterBuiltins();
		}

		public SqlFunctionRegistry(ISession session) : this(session, null)
		{
		}

		public SqlFunctionRegistry(ISession session, SqlFunctionRegistry parent)
		{
			this.session = session;
			this.outerResolver = (ITypeResolver)session.GetProvider(typeof(ITypeResolver));
			bool flag = parent != null;
			if (flag)
			{
				// The maps are created on the parent if missing, so both registries end up holding
				// the same instances.
				this.userFunctions = parent.userFunctions ?? (parent.userFunctions = new KeyValueMap<string, IFormatProvider2>());
				this.localFunctions = parent.localFunctions ?? (parent.localFunctions = new KeyValueMap<string, IFormatProvider2>());
			}
			this.precedenceMode = this.session.GetStringOptionOrDefault(CacheFeature.FunctionPrecedence, "WithoutPrecedence");
		}

		public static void RegisterBuiltins()
		{
			SqlFunctionRegistry.builtinFunctions = CollectionFactory.u();
			SqlFunctionRegistry.builtinFunctions.L("CASE", new CaseFunction());
			SqlFunctionRegistry.builtinFunctions.L("CAST", new CastFunction());
			SqlFunctionRegistry.builtinFunctions.L("ISNULL", new IsNullFunction());
			SqlFunctionRegistry.builtinFunctions.L("SCOPE_IDENTITY", new ScopeIdentityFunction());
			SqlFunctionRegistry.builtinFunctions.L("SYSTEM_VARIABLE", new SystemVariableFunction());
		}

		public SqlFunctionRegistry ForScope(CommandBase scope)
		{
			// The copy shares the maps only if they already exist here. A null map stays null on
			// both sides, and later RegisterLocal or RegisterUserFunction calls then create
			// separate maps. The cache is not copied and is rebuilt on first use.
			return new SqlFunctionRegistry(this.session)
			{
				localFunctions = this.localFunctions,
				userFunctions = this.userFunctions,
				useOuterLookup = this.useOuterLookup,
				scope = scope
			};
		}

		/// <summary>
		/// Keys are upper-cased, and a null function or a name for which KeywordHelper.Qk is true
		/// is ignored. Functions with xj() true go to registeredBuiltins rather than the map, so
		/// only caches built afterwards can find them.
		/// </summary>
		public static void RegisterBuiltin(IFormatProvider2 function)
		{
			string text = (function == null) ? null : function.YF();
			bool flag = KeywordHelper.Qk(text);
			if (!flag)
			{
				string key = text.ToUpper();
				flag = function.xj();
				if (flag)
				{
					flag = (SqlFunctionRegistry.registeredBuiltins == null);
					if (flag)
					{
						SqlFunctionRegistry.registeredBuiltins = new ItemList<IFormatProvider2>();
					}
					SqlFunctionRegistry.registeredBuiltins.Add(function);
				}
				else
				{
					SqlFunctionRegistry.builtinFunctions.L(key, function);
				}
			}
		}

		public void RegisterLocal(IFormatProvider2 function)
		{
			string text = (function == null) ? null : function.YF();
			bool flag = KeywordHelper.Qk(text);
			if (!flag)
			{
				string key = text.ToUpper();
				flag = (this.localFunctions == null);
				if (flag)
				{
					this.localFunctions = new KeyValueMap<string, IFormatProvider2>();
				}
				this.localFunctions.L(key, function);
			}
		}

		public void SetOuterLookup(bool enabled)
		{
			this.useOuterLookup = enabled;
		}

		/// <summary>
		/// Lookup order starts with outerResolver, whose exceptions are swallowed, then depends on
		/// kind. Kind 1 searches builtinFunctions, and kind 2 searches the cache, then returns
		/// CreateServerFunction(name) in FullFunction mode. Kind 0 searches builtins then cache for
		/// WithoutPrecedence, builtins alone for Disable, and cache then builtins for any other
		/// mode. localFunctions and, if useOuterLookup, userFunctions follow. Example: kind 0, null
		/// mode, default precedence and name "isnull" return the ISNULL entry from
		/// builtinFunctions.
		/// </summary>
		public IFormatProvider2 FindFunction(string name, int kind, string mode)
		{
			bool flag = mode == null;
			if (flag)
			{
				mode = this.precedenceMode;
			}
			IFormatProvider2 function = null;
			flag = (this.outerResolver != null);
			if (flag)
			{
				try
				{
					function = this.outerResolver.FindFunction(name, kind, mode);
					flag = (function != null);
					if (flag)
					{
						return function;
					}
				}
				catch (Exception)
				{
				}
			}
			KeyValueMap<string, IFormatProvider2> cache = this.GetFunctionCache();
			// name must not be null once the outer resolver returns nothing, or ToUpper throws
			// NullReferenceException.
			string key = name.ToUpper();
			flag = (kind == 1);
			IFormatProvider2 result;
			if (flag)
			{
				flag = SqlFunctionRegistry.builtinFunctions.ContainsKey(key);
				if (flag)
				{
					result = SqlFunctionRegistry.builtinFunctions.L(key);
					return result;
				}
			}
			else
			{
				flag = (kind == 2);
				if (flag)
				{
					flag = cache.ContainsKey(key);
					if (flag)
					{
						result = cache.L(key);
						return result;
					}
					flag = KeywordHelper.nF("FullFunction", mode);
					if (flag)
					{
						result = SqlFunctionRegistry.CreateServerFunction(name);
						return result;
					}
				}
				else
				{
					flag = (kind == 0);
					if (flag)
					{
						flag = KeywordHelper.nF("WithoutPrecedence", mode);
						if (flag)
						{
							flag = SqlFunctionRegistry.builtinFunctions.ContainsKey(key);
							if (flag)
							{
								result = SqlFunctionRegistry.builtinFunctions.L(key);
								return result;
							}
							flag = cache.ContainsKey(key);
							if (flag)
							{
								result = cache.L(key);
								return result;
							}
						}
						else
						{
							flag = KeywordHelper.nF("Disable", mode);
							if (flag)
							{
								flag = SqlFunctionRegistry.builtinFunctions.ContainsKey(key);
								if (flag)
								{
									result = SqlFunctionRegistry.builtinFunctions.L(key);
									return result;
								}
							}
							else
							{
								flag = cache.ContainsKey(key);
								if (flag)
								{
									result = cache.L(key);
									return result;
								}
								flag = SqlFunctionRegistry.builtinFunctions.ContainsKey(key);
								if (flag)
								{
									result = SqlFunctionRegistry.builtinFunctions.L(key);
									return result;
								}
							}
						}
					}
				}
			}
			flag = (this.localFunctions != null && this.localFunctions.ContainsKey(key));
			if (flag)
			{
				function = this.localFunctions.L(key);
			}
			flag = (function == null && this.useOuterLookup && this.userFunctions != null && this.userFunctions.ContainsKey(key));
			if (flag)
			{
				function = this.userFunctions.L(key);
			}
			flag = (function != null);
			if (flag)
			{
				// For kind 1 a local or user function with xj() true is withheld and null is
				// returned instead.
				flag = (kind == 1 && function.xj());
				if (flag)
				{
					result = null;
					return result;
				}
				flag = (kind == 2 && !function.xj());
				if (flag)
				{
					result = function;
					return result;
				}
			}
			result = function;
			return result;
		}

		/// <summary>
		/// Passes a fixed non-null TableIdentifier so ResolveCall's noTable is false. Columns come
		/// from the scope set by ForScope, or are null without one, in which case CanPushDown skips
		/// query validation.
		/// </summary>
		public IFormatProvider2 ResolveFunction(FunctionCall call)
		{
			ColumnList<CommandNode> columns = (this.scope != null) ? this.scope.se() : null;
			return SqlFunctionRegistry.ResolveCall(this, this.session.CreateAuthenticator(), new TableIdentifier("DummyTableName"), columns, call, this.precedenceMode);
		}

		public void RegisterUserFunction(IFormatProvider2 function)
		{
			string text = (function == null) ? null : function.YF();
			bool flag = KeywordHelper.Qk(text);
			if (!flag)
			{
				string key = text.ToUpper();
				// The existence check runs the whole kind 0 chain. A name already known to the
				// outer resolver, the built-ins or cache as the mode selects, or the local or user
				// maps throws ProviderException.
				flag = (this.FindFunction(text, 0, this.precedenceMode) != null);
				if (flag)
				{
					string category = "Functions";
					string format = "The function '{0}' already exists.";
					object[] array = new object[1];
					array[0] = text;
					throw new ProviderException(category, ErrorFactory.E(format, array));
				}
				flag = (this.userFunctions == null);
				if (flag)
				{
					this.userFunctions = new KeyValueMap<string, IFormatProvider2>();
				}
				this.userFunctions.L(key, function);
			}
		}

		/// <summary>
		/// Built on first call. Each ServerFunctions option name, upper-cased and skipping repeats,
		/// maps to CreateServerFunction, then every named registeredBuiltins entry is added under
		/// its upper-cased name. Example: option values [sum, SUM] give one SUM entry.
		/// </summary>
		public KeyValueMap<string, IFormatProvider2> GetFunctionCache()
		{
			bool flag = this.functionCache == null;
			if (flag)
			{
				this.functionCache = new KeyValueMap<string, IFormatProvider2>();
				string[] array = this.session.GetStringArrayOptionOrDefault(CacheFeature.ServerFunctions, null);
				for (int i = 0; array != null && i < array.Length; i++)
				{
					string text = array[i].ToUpper();
					flag = this.functionCache.ContainsKey(text);
					if (!flag)
					{
						this.functionCache.L(text, SqlFunctionRegistry.CreateServerFunction(text));
					}
				}
				flag = (SqlFunctionRegistry.registeredBuiltins != null);
				if (flag)
				{
					for (int i = 0; i < SqlFunctionRegistry.registeredBuiltins.sB(); i++)
					{
						IFormatProvider2 function = SqlFunctionRegistry.registeredBuiltins.Nx(i);
						flag = (function != null);
						if (flag)
						{
							string text = function.YF();
							flag = KeywordHelper.Qk(text);
							if (!flag)
							{
								this.functionCache.L(text.ToUpper(), function);
							}
						}
					}
				}
			}
			return this.functionCache;
		}

		/// <summary>
		/// A mode matching Disable resolves through CreateClientFunction. FullFunction looks up
		/// kind 2 and falls back to CreateServerFunction, unless there is no table and
		/// ClientSideEvaluation is off. Otherwise, including a null mode, CanPushDown chooses kind
		/// 2 or kind 1. If nothing is found, UnregisteredFunction mode under the same table rule
		/// yields a NamedFunction with the upper-cased name.
		/// </summary>
		public static IFormatProvider2 ResolveCall(SqlFunctionRegistry registry, IScopeFactory scopeFactory, TableIdentifier table, ColumnList<CommandNode> columns, FunctionCall call, string mode)
		{
			string text = ((CommandNode)call).L();
			bool clientEvaluation = ProviderSetup.LicenseCatalog.J(CacheFeature.ClientSideEvaluation, false);
			bool noTable = table == null;
			IFormatProvider2 function = null;
			bool flag = (mode == null || !StringHelper2.L(mode, "Disable"));
			IFormatProvider2 result;
			if (!flag)
			{
				function = SqlFunctionRegistry.CreateClientFunction(registry, text, noTable);
				result = function;
			}
			else
			{
				flag = (mode == null || !StringHelper2.L(mode, "FullFunction") || (noTable && !clientEvaluation));
				if (!flag)
				{
					try
					{
						function = registry.FindFunction(text, 2, null);
					}
					catch (Exception)
					{
					}
					flag = (function == null);
					if (flag)
					{
						function = SqlFunctionRegistry.CreateServerFunction(text);
					}
					result = function;
				}
				else
				{
					flag = SqlFunctionRegistry.CanPushDown(registry, scopeFactory, table, columns, call);
					if (flag)
					{
						function = registry.FindFunction(text, 2, null);
					}
					else
					{
						function = registry.FindFunction(text, 1, null);
					}
					flag = (function == null);
					if (flag)
					{
						flag = (mode == null || !StringHelper2.L(mode, "UnregisteredFunction") || (noTable && !clientEvaluation));
						if (!flag)
						{
							function = new NamedFunction(text.ToUpper(), -99, 0, 1000);
						}
					}
					result = function;
				}
			}
			return result;
		}

		/// <summary>
		/// A known function with xj() false never pushes down, and one with both xj() and xV() true
		/// always does. Otherwise the call is rejected if the validated query lists it among its
		/// gP() references or if HasForeignReference returns true. It is also rejected if any
		/// nested FunctionCall argument fails this test recursively, and it passes only when none
		/// of these apply.
		/// </summary>
		private static bool CanPushDown(SqlFunctionRegistry registry, IScopeFactory scopeFactory, TableIdentifier table, ColumnList<CommandNode> columns, FunctionCall call)
		{
			string text = ((CommandNode)call).L();
			IFormatProvider2 function = registry.FindFunction(text, 0, null);
			bool flag = function != null;
			if (flag)
			{
				flag = function.xj();
				if (!flag)
				{
					bool result = false;
					return result;
				}
				flag = function.xV();
				if (flag)
				{
					bool result = true;
					return result;
				}
			}
			ItemList<object> references = null;
			flag = (table != null && columns != null);
			if (flag)
			{
				// The query is validated only when both a table and columns exist; otherwise
				// references stays null and only the table comparison and nested-call checks
				// apply.
				QueryCommand item = new QueryCommand(columns, null, null, null, null, false, table, null, false, null, null, false, null);
				ParsedStatement expr = new ParsedStatement(item);
				references = scopeFactory.ValidateRequest(new CommandRequest(expr, 1)).gP();
			}
			flag = (references != null && references.Contains(call));
			bool result2;
			if (flag)
			{
				result2 = false;
			}
			else
			{
				flag = SqlFunctionRegistry.HasForeignReference(registry, call, references);
				if (flag)
				{
					result2 = false;
				}
				else
				{
					using (var enumerator = call.L().M())
					{
						while (enumerator.MoveNext())
						{
							EntityLink argument = enumerator.get_Current();
							flag = (argument is FunctionCall && !SqlFunctionRegistry.CanPushDown(registry, scopeFactory, table, columns, (FunctionCall)argument));
							if (flag)
							{
								result2 = false;
								return result2;
							}
						}
					}
					result2 = true;
				}
			}
			return result2;
		}

		/// <summary>
		/// Returns true when ColumnNode arguments carry HC() tables whose b() values differ under
		/// KeywordHelper.nF. It also returns true when a column's table b() matches a ColumnSpec2
		/// reference's h().b(), or when its h() restrictions print the same as another reference.
		/// Example: two column arguments with differing HC().b() return true at the second one.
		/// Columns without an HC() skip both the name test and the ColumnSpec2 match.
		/// </summary>
		private static bool HasForeignReference(ITypeResolver resolver, FunctionCall call, ItemList<object> references)
		{
			string tableName = null;
			ColumnList<EntityLink> arguments = call.L();
			int i = 0;
			while (i < arguments.W())
			{
				EntityLink argument = arguments.u(i);
				bool flag = argument is ColumnNode;
				if (flag)
				{
					ColumnNode column = (ColumnNode)argument;
					TableIdentifier table = column.HC();
					RestrictionBag restrictions = null;
					flag = (table != null);
					if (flag)
					{
						restrictions = table.h();
						flag = (tableName != null);
						if (flag)
						{
							flag = KeywordHelper.nF(tableName, table.b());
							if (!flag)
							{
								bool result = true;
								return result;
							}
						}
						else
						{
							tableName = table.b();
						}
					}
					flag = (references != null);
					if (flag)
					{
						for (int j = 0; j < references.sB(); j++)
						{
							flag = (references.Nx(j) is ColumnSpec2);
							if (flag)
							{
								ColumnSpec2 spec = (ColumnSpec2)references.Nx(j);
								flag = table != null && KeywordHelper.nF(table.b(), spec.h().b());
								if (flag)
								{
									bool result = true;
									return result;
								}
							}
							else
							{
								flag = (restrictions != null && restrictions.ToString().Equals(references.Nx(j).ToString()));
								if (flag)
								{
									bool result = true;
									return result;
								}
							}
						}
					}
				}
				i++;
			}
			return false;
		}

		/// <summary>
		/// True if the outer resolver accepts the call; otherwise true only when ResolveCall, using
		/// this registry's mode and scope columns, finds a function whose xj() is true. Any
		/// exception during resolution counts as false.
		/// </summary>
		public bool CanResolve(TableIdentifier table, FunctionCall call)
		{
			bool flag = this.outerResolver != null && this.outerResolver.CanResolve(table, call);
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				try
				{
					ColumnList<CommandNode> columns = (this.scope != null) ? this.scope.se() : null;
					IFormatProvider2 function = SqlFunctionRegistry.ResolveCall(this, this.session.CreateAuthenticator(), table, columns, call, this.precedenceMode);
					result = (function != null && function.xj());
				}
				catch (Exception)
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// CAST, CASE and ISNULL map to fixed instances, while COUNT, COUNT_BIG, SUM, AVG, MIN and
		/// MAX receive !noTable, so a missing table passes false. Other names go to FindFunction
		/// with kind 1, which may return null.
		/// </summary>
		private static IFormatProvider2 CreateClientFunction(ITypeResolver resolver, string name, bool noTable)
		{
			bool flag = StringHelper2.L(name, "CAST");
			IFormatProvider2 result;
			if (flag)
			{
				result = new CastFunction();
			}
			else
			{
				flag = StringHelper2.L(name, "CASE");
				if (flag)
				{
					result = new CaseFunction();
				}
				else
				{
					flag = StringHelper2.L(name, "ISNULL");
					if (flag)
					{
						result = new IsNullFunction();
					}
					else
					{
						flag = StringHelper2.L(name, "COUNT");
						if (flag)
						{
							result = new CountFunction(!noTable);
						}
						else
						{
							flag = StringHelper2.L(name, "COUNT_BIG");
							if (flag)
							{
								result = new CountBigFunction(!noTable);
							}
							else
							{
								flag = StringHelper2.L(name, "SUM");
								if (flag)
								{
									result = new SumFunction(!noTable);
								}
								else
								{
									flag = StringHelper2.L(name, "AVG");
									if (flag)
									{
										result = new AvgFunction(!noTable);
									}
									else
									{
										flag = StringHelper2.L(name, "MIN");
										if (flag)
										{
											result = new MinFunction(!noTable);
										}
										else
										{
											flag = StringHelper2.L(name, "MAX");
											if (flag)
											{
												result = new MaxFunction(!noTable);
											}
											else
											{
												IFormatProvider2 function = resolver.FindFunction(name, 1, null);
												result = function;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fixed names get preset NamedFunction or function instances. Any other name gets a
		/// NamedFunction with 0 and 255, whose second argument comes from a builtinFunctions
		/// entry's Ym() when that differs from -99.
		/// </summary>
		private static IFormatProvider2 CreateServerFunction(string name)
		{
			bool flag = StringHelper2.L(name, "SUM");
			IFormatProvider2 result;
			if (flag)
			{
				result = new NamedFunction("SUM", -99, 1, 1, true);
			}
			else
			{
				flag = StringHelper2.L(name, "AVG");
				if (flag)
				{
					result = new NamedFunction("AVG", -99, 1, 1, true);
				}
				else
				{
					flag = StringHelper2.L(name, "MIN");
					if (flag)
					{
						result = new NamedFunction("MIN", -99, 1, 1, true);
					}
					else
					{
						flag = StringHelper2.L(name, "MAX");
						if (flag)
						{
							result = new NamedFunction("MAX", -99, 1, 1, true);
						}
						else
						{
							flag = StringHelper2.L(name, "COUNT");
							if (flag)
							{
								result = new NamedFunction("COUNT", 11, 0, 1, true);
							}
							else
							{
								flag = StringHelper2.L(name, "COUNT_BIG");
								if (flag)
								{
									result = new NamedFunction("COUNT_BIG", 12, 1, 1, true);
								}
								else
								{
									flag = StringHelper2.L(name, "COUNT_DISTINCT");
									if (flag)
									{
										result = new NamedFunction("COUNT_DISTINCT", 11, 1, 1, true);
									}
									else
									{
										flag = StringHelper2.L(name, "CASE");
										if (flag)
										{
											result = new CaseFunction(true);
										}
										else
										{
											flag = StringHelper2.L(name, "CAST");
											if (flag)
											{
												result = new CastFunction(true);
											}
											else
											{
												flag = StringHelper2.L(name, "EXPR");
												if (flag)
												{
													result = new ExprFunction(true);
												}
												else
												{
													flag = StringHelper2.L(name, "ISNULL");
													if (flag)
													{
														result = new IsNullFunction(true);
													}
													else
													{
														int tinyint = -99;
														flag = SqlFunctionRegistry.builtinFunctions.ContainsKey(name);
														if (flag)
														{
															IFormatProvider2 function = SqlFunctionRegistry.builtinFunctions.L(name);
															flag = (function != null && function.Ym() != -99);
															if (flag)
															{
																tinyint = function.Ym();
															}
														}
														result = new NamedFunction(name, tinyint, 0, 255);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
