/*
 * Resolves the function names used in query expressions to IValueConverter instances. It layers a
 * provider taken from the context, two static tables shared by every instance (SYSTEM_FUNCS and
 * LARGE_FUNCS, filled by RegisterBuiltins from the static constructor), and two per-instance maps
 * for added and registered functions. CreateQueryFor asks the context's provider first and falls
 * back to FindFunction only when that returns null; FindFunction picks tables by the cardinality
 * argument (0, 1 or 2) and by the restriction mode read at construction. CreateFunctionCall picks
 * how a call is built, and IsFoldable decides by recursion over arguments whether a call can be
 * evaluated locally. Instances made by the copying constructor or WithSource hold the same map
 * objects when those were non-null at copy time, so later Replace calls on them are seen by every
 * holder.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// 式が使用する関数を解決する関数ファクトリです。
	/// </summary>
	internal sealed class FunctionRegistry: IQueryProvider
	{
		/// <summary>拡張オプション関数名のリストです。</summary>
		static AliasMap<string,IValueConverter> LARGE_FUNCS;

		/// <summary>予約された関数名のリストです。</summary>
		static AliasMap<string,IValueConverter> SYSTEM_FUNCS;

		/// <summary>インスタンスが管理している関数名のリストです。</summary>
		private AliasMap<string,IValueConverter> prepare_queue;

		/// <summary>インスタンスが管理している関数名のリストです。</summary>
		private AliasMap<string,IValueConverter> functions;

		/// <summary>インスタンスが管理している定数名のリストです。</summary>
		private ColumnSpec constants;

		/// <summary> このファクトリを作成したコンテキスト </summary>
		private IProviderContext callback;

		/// <summary> 元の関数ファクトリ </summary>
		private IQueryProvider source;

		/// <summary>
		/// Restriction mode read from settings in the constructor, with "WithoutPrecedence" as the
		/// default argument. The code compares it against "WithoutPrecedence", "Disable",
		/// "FullFunction" and "UnregisteredFunction".
		/// </summary>
		private string functionRestriction;

		/// <summary> 静的コンストラクタして、デフォールトで登録される関数を初期化します。</summary>
		static FunctionRegistry()
		{
			// Runs before the type is first used, so both static tables exist before any instance
			// lookup. Calling RegisterBuiltins again replaces both tables as a whole.
			RegisterBuiltins();
		}

		/// <summary>式が使用する関数ファクトリを初期化する。</summary>
		/// <param name="callback">このファクトリが作成されるハンドラ</param>
		public FunctionRegistry(IProviderContext callback): this(callback, (FunctionRegistry)null)
		{
		}

		/// <summary>
		/// When false, FindFunction skips the functions map filled by ReleaseQuery. Entries in
		/// prepare_queue are still found.
		/// </summary>
		private bool resolve_on_demand = true;

		/// <summary>式が使用する関数ファクトリを初期化する。</summary>
		/// <param name="callback">このファクトリが作成されるハンドラ</param>
		/// <param name="source">元のオブジェクト</param>
		public FunctionRegistry(IProviderContext callback, FunctionRegistry source)
		{
			this.callback = callback;
			// The source field comes from the context, not from the source parameter, which only
			// supplies maps to share. This gives even the one-argument constructor a provider that
			// CreateQueryFor asks first.
			this.source = (IQueryProvider)callback.CreateTyped(typeof(IQueryProvider));
			if(source != null)
			{
				// These are reference copies, so both instances read and write the same map
				// objects.
				this.functions = source.functions;
				this.prepare_queue = source.prepare_queue;
			}
			functionRestriction = this.callback.GetStringSetting(SettingKey.Command_FunctionRestriction, "WithoutPrecedence");
		}

		/// <summary>デフォールトで登録される関数を初期化します。</summary>
		public static void RegisterBuiltins()
		{
			// SYSTEM_FUNCS 登録
			SYSTEM_FUNCS = FunctionRegistryFactory.CreateSystemFunctions();
			// Replace overwrites anything the factory stored under these keys, so these five names
			// always map to the instances created here.
			SYSTEM_FUNCS.Replace("CASE", new CaseFunction());
			SYSTEM_FUNCS.Replace("CAST", new CastFunction());
			SYSTEM_FUNCS.Replace("ISNULL", new IsNullFunction());
			SYSTEM_FUNCS.Replace("SCOPE_IDENTITY", new ScopeIdentityFunction());
			SYSTEM_FUNCS.Replace("SYSTEM_VARIABLE", new SystemVariableFunction());
			// LARGE_FUNCS 登録
			LARGE_FUNCS = new AliasMap<string, IValueConverter>();
			// A null list leaves LARGE_FUNCS empty, because the loop condition tests names before
			// every iteration.
			string[] names = ConfigurationLookup.Converters.GetStringArray(SettingKey.Command_LargeFunctionList, null);
			for(int i = 0; names != null && i < names.Length; i++)
			{
				// Keys are upper-cased to match FindFunction, which upper-cases its lookups too.
				// Configured names that differ only in case are skipped after the first one.
				string key = names[i].ToUpper();
				if(LARGE_FUNCS.ContainsKey(key))
				{
					continue;
				}
				// __CreateFunction gives the listed aggregates and CASE/CAST/EXPR/ISNULL their own
				// instances; any other name becomes a generic FunctionDefinition.
				LARGE_FUNCS.Replace(key, __CreateFunction(key));
			}
		}

		/// <summary>式が使用する定数ファクトリを設定した新しいファクトリを返す</summary>
		/// <param name="factory">式が使用する定数ファクトリ</param>
		public FunctionRegistry WithSource(ColumnSpec factory)
		{
			// The one-argument constructor takes its provider and restriction fresh from callback.
			// The new instance then receives this instance's maps and flag, so it differs only in
			// the constants used by CreateQuery and TryCreateQuery.
			FunctionRegistry obj = new FunctionRegistry(callback);
			obj.prepare_queue = prepare_queue;
			obj.functions = functions;
			obj.resolve_on_demand = resolve_on_demand;
			obj.constants = factory;
			return obj;
		}

		/// <summary>指定された関数を登録する。</summary>
		/// <param name="prepare">登録する関数</param>
		public void AddLocalFunction(IValueConverter prepare)
		{
			// A null converter, or one with a null or empty type name, is ignored without error.
			string _name = prepare == null? null: prepare.GetTypeName();
			if(StringHelper.IsNullOrEmpty(_name))
			{
				return;
			}
			string name = _name.ToUpper();
			if(prepare_queue == null)
			{
				prepare_queue = new AliasMap<string, IValueConverter>();
			}
			// A later function with the same upper-cased name overwrites an earlier one here,
			// whereas ReleaseQuery rejects duplicates. FindFunction checks prepare_queue before
			// functions.
			prepare_queue.Replace(name, prepare);
		}

		/// <summary>遅延否解決の関数を設定します。</summary>
		/// <param name="value">関数の遅延実施解決の有無</param>
		public void SetAllowGlobalFunctions(bool value)
		{
			resolve_on_demand = value;
		}

		/// <summary>指定された名前と箇所数による関数を返す</summary>
		/// <param name="name">関数の名前</param>
		/// <param name="cardinality">関数の種別</param>
		/// <returns>式を作成するのに利用される関数のインスタンス</returns>
		public IValueConverter CreateQueryFor(string name, int cardinality)
		{
			IValueConverter result;
			// まず、元のオブジェクトから取得します。
			if(source != null)
			{
				// A non-null provider result wins. An exception from the provider propagates to
				// the caller instead of falling through.
				result = source.CreateQueryFor(name, cardinality);
				if(result != null)
				{
					return result;
				}
			}
			// 元のオブジェクトで見つからない場合、自前で関数を作成します。
			result = FindFunction(name, cardinality);
			// 関数が見つからなかったときにはエラーとします。
			if(result == null)
			{
				// Turns a null lookup into an exception, so this method never returns null.
				throw new ConnectionException(
					"Functions", ErrorFactory.Format("Unknown function: {0}", name));
			}
			return result;
		}

		/// <summary>式の関数を作る</summary>
		/// <param name="value">関数の式</param>
		/// <returns>式を作成するのに利用される関数のインスタンス</returns>
		public IValueConverter CreateQuery(IGroupTerm value)
		{
			// The name passed is non-empty, so isDummy is false inside CreateFunctionCall.
			IValueConverter result = CreateFunctionCall(this, callback.GetSchemaOptions(), "DummyTableName", constants, value, functionRestriction);
			return result;
		}

		/// <summary>指定された関数を登録する。</summary>
		/// <param name="prepare">登録する関数</param>
		public void ReleaseQuery(IValueConverter prepare)
		{
			string _name = prepare == null? null: prepare.GetTypeName();
			if(StringHelper.IsNullOrEmpty(_name))
			{
				return;
			}
			string name = _name.ToUpper();
			// The duplicate check uses cardinality 0, which searches the static tables by
			// restriction mode and then the local maps FindFunction consults. A name found there
			// raises an exception instead of being overwritten.
			if(FindFunction(_name, 0) != null)
			{
				throw new ConnectionException(
					"Functions", ErrorFactory.Format("The function '{0}' already exists.", _name));
			}
			if (functions == null)
			{
				functions = new AliasMap<string, IValueConverter>();
			}
			// FindFunction reads this map only while resolve_on_demand is true.
			functions.Replace(name, prepare);
		}

		// 関数のインスタンス作成メソッド
		public static IValueConverter CreateFunctionCall(IQueryProvider source, ITransactionFactory exec, string name, ColumnSpec constants, IGroupTerm instance, string functionRestriction)
		{
			// The restriction mode chooses how the call is built. "Disable" uses __BuildInBulitIn.
			// "FullFunction" (with a non-empty name or the case-sensitive setting on) asks for
			// cardinality 2 and falls back to __CreateFunction. Every other case asks for
			// cardinality 2 or 1, depending on IsFoldable.
			string objname = instance.GetName();
			bool isCaseSensitive = ConfigurationLookup.Converters.GetBoolean(SettingKey.Command_AllowCaseSensitiveUserFunction, false);
			// isDummy is true only for a null or empty name. Unless the case-sensitive setting is
			// on, it shuts off the FullFunction and UnregisteredFunction paths, and it makes
			// __BuildInBulitIn pass false to the aggregate constructors.
			bool isDummy = StringHelper.IsNullOrEmpty(name);
			IValueConverter result = null;
			if(functionRestriction != null && TextUtil.EqualsIgnoreCase(functionRestriction, "Disable"))
			{
				result = __BuildInBulitIn(source, objname, isDummy);
			}
			else if(functionRestriction != null && TextUtil.EqualsIgnoreCase(functionRestriction, "FullFunction") && (!isDummy || isCaseSensitive))
			{
				try
				{
					// Exceptions are swallowed so that a failed lookup falls through to
					// __CreateFunction, which makes this path yield a converter for any name.
					result = source.CreateQueryFor(objname, 2);
				}
				catch(System.Exception)
				{
				}
				if(result == null)
				{
					result = __CreateFunction(objname);
				}
			}
			else
			{
				// When source is a FunctionRegistry, a foldable call is looked up with cardinality
				// 2 (LARGE_FUNCS first) and any other call with 1 (SYSTEM_FUNCS only).
				bool generatePossible = IsFoldable(source, exec, constants, instance);

				try
				{
					result = source.CreateQueryFor(objname, (generatePossible)? 2: 1);
				}
				catch(System.Exception)
				{
					if(functionRestriction != null && TextUtil.EqualsIgnoreCase(functionRestriction, "UnregisteredFunction") && (!isDummy || isCaseSensitive))
					{
						// Only "UnregisteredFunction" mode turns a failed lookup into a
						// FunctionDefinition under the upper-cased name. Every other mode rethrows
						// the original exception.
						result = new FunctionDefinition(objname.ToUpper(), -99, 0, 1000);
					}
					else
					{
						throw;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true if the provider accepts the call. Otherwise it builds the call and reports
		/// that converter's IsNullable result, and any exception becomes false instead of
		/// propagating.
		/// </summary>
		public bool TryCreateQuery(string instance, IGroupTerm exec)
		{
			bool result;
			if(source != null && source.TryCreateQuery(instance, exec))
			{
				result = true;
			}
			else
			{
				try
				{
					// The instance string is passed as the name argument, so an empty string makes
					// isDummy true.
					IValueConverter variable = CreateFunctionCall(this, callback.GetSchemaOptions(), instance, constants, exec, functionRestriction);
					result = (variable != null)? variable.IsNullable(): false;
				}
				catch(System.Exception)
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>指定された名前と箇所数による関数を返す</summary>
		/// <param name="name">関数の名前</param>
		/// <param name="cardinality">関数の種別</param>
		/// <returns>式を作成するのに利用される関数のインスタンス</returns>
		private IValueConverter FindFunction(string name, int cardinality)
		{
			// An empty name throws here rather than returning null.
			if(StringHelper.IsNullOrEmpty(name))
			{
				throw new ConnectionException(
					"Functions", ErrorFactory.Format("Unknown function: {0}", ""));
			}
			string key = name.ToUpper();
			// Cardinality 1 consults SYSTEM_FUNCS only; 2 consults LARGE_FUNCS; 0 consults both in
			// an order set by the mode. Any other value skips the static tables, and every miss
			// continues to the local maps below.
			if(cardinality == 1)
			{
				if(SYSTEM_FUNCS.ContainsKey(key))
				{
					return SYSTEM_FUNCS.Get(key);
				}
			}
			else if(cardinality == 2)
			{
				if(LARGE_FUNCS.ContainsKey(key))
				{
					return LARGE_FUNCS.Get(key);
				}
				// In FullFunction mode a cardinality 2 lookup always returns here, even for names
				// missing from LARGE_FUNCS, so it never reaches the local maps.
				if(StringHelper.AreEqual("FullFunction", functionRestriction))
				{
					return __CreateFunction(name);
				}
			}
			else if(cardinality == 0)
			{
				// DEFAULT のときまず、優先順位の高い関数を返却する。
				if(functionRestriction != null && functionRestriction.Equals("WithoutPrecedence"))
				{
					// In "WithoutPrecedence" mode SYSTEM_FUNCS wins over LARGE_FUNCS for a name in
					// both. "Disable" consults SYSTEM_FUNCS alone. Every other mode, including a
					// null one, tries LARGE_FUNCS first.
					if(SYSTEM_FUNCS.ContainsKey(key))
					{
						return SYSTEM_FUNCS.Get(key);
					}
					else if(LARGE_FUNCS.ContainsKey(key))
					{
						return LARGE_FUNCS.Get(key);
					}
				}
				else if(functionRestriction != null && functionRestriction.Equals("Disable"))
				{
					if(SYSTEM_FUNCS.ContainsKey(key))
					{
						return SYSTEM_FUNCS.Get(key);
					}
				}
				else
				{
					if(LARGE_FUNCS.ContainsKey(key))
					{
						return LARGE_FUNCS.Get(key);
					}
					else if(SYSTEM_FUNCS.ContainsKey(key))
					{
						return SYSTEM_FUNCS.Get(key);
					}
				}
			}

			// 直接登録された関数を検索。
			IValueConverter result = null;
			// Functions added by AddLocalFunction take precedence over those registered by
			// ReleaseQuery under the same key.
			if(prepare_queue != null && prepare_queue.ContainsKey(key))
			{
				result = prepare_queue.Get(key);
			}
			if(result == null && resolve_on_demand && functions != null && functions.ContainsKey(key))
			{
				result = functions.Get(key);
			}
			if(result != null)
			{
				// A local function whose IsNullable is true is found at cardinality 0 but yields
				// null at cardinality 1.
				if(cardinality == 1 && result.IsNullable())
				{
					return null;
				}
				return result;
			}
			return result;
		}

		/// <summary> 関数呼び出しをローカルで評価できる場合 true を返却する。</summary>
		/// <param name="source">リレーショナル ファクトリ</param>
		/// <param name="exec">コマンド</param>
		/// <param name="constants">ローカル定数</param>
		/// <param name="instance">関数の式</param>
		/// <returns></returns>
		public static bool IsFoldable(IQueryProvider source, ITransactionFactory exec, ColumnSpec constants, IGroupTerm instance)
		{
			// The call counts as not foldable once the provider resolves the name at cardinality 0
			// to a converter whose IsNullable is false. A failing provider lookup counts as
			// foldable.
			string instanceName = instance.GetName();
			IValueConverter variable = null;
			// Without a subquery or join behind constants, the lookups decide alone: the result is
			// true unless a cardinality 1 lookup succeeds.
			if(!__HasDerivedTable(constants))
			{
				try
				{
					variable = source.CreateQueryFor(instanceName, 0);
				}
				catch(System.Exception)
				{
					// An exception, such as one for an unknown name, is treated as foldable.
					return true;
				}
				if(variable != null && !variable.IsNullable())
				{
					return false;
				}
				return !__ContainsVariedFunction(source, instanceName, 1);
			}

			try
			{
				variable = source.CreateQueryFor(instanceName, 0);
			}
			catch(System.Exception)
			{
				return true;
			}
			if(variable != null)
			{
				if(!variable.IsNullable())
				{
					return false;
				}
				// A convertible definition returns true before any command is issued through exec.
				if(variable.IsConvertible())
				{
					return true;
				}
			}
			// DBMS から取得
			IRecordInfo record = null;
			try
			{
				// Issues a command built from constants. Any failure is swallowed and leaves
				// record null, so the value check below is skipped.
				record = exec.CreateTransaction(new DbCommandRequest(new ColumnCheck(constants), 1));
			}
			catch(System.Exception)
			{
			}
			if(record != null && record.GetRecordValues() != null)
			{
				var values = record.GetRecordValues();
				// If the returned values contain this call expression, the call is not foldable.
				if(values.Contains(instance))
				{
					return false;
				}
			}
			// When no cardinality 1 definition exists, the call is foldable without looking at its
			// arguments.
			if(!__ContainsVariedFunction(source, instanceName, 1))
			{
				return true;
			}
			// 引数をすべて評価できる場合に限り評価可能とする
			IReferenceEnumerator<ITerm> enumerator = instance.GetArguments().GetTerms();
			try
			{
				while(enumerator.MoveNext())
				{
					ITerm current = enumerator.Current;
					if(current is IGroupTerm && !IsFoldable(source, exec, constants, (IGroupTerm)current))
					{
						return false;
					}
				}
			}
			finally
			{
				// Disposal runs in finally, so the enumerator is released even when the loop
				// returns false early.
				if(enumerator != null)
				{
					((IDisposable) enumerator).Dispose();
				}
			}
			return true;
		}

		/// <summary> 指定された名前と種別の関数が定義済みである場合 true を返却する。</summary>
		/// <param name="source">リレーショナル ファクトリ</param>
		/// <param name="name">関数名</param>
		/// <param name="cardinality">関数の種別</param>
		/// <returns></returns>
		private static bool __ContainsVariedFunction(IQueryProvider source, string name, int cardinality)
		{
			IValueConverter variable = null;
			try
			{
				// Any exception is treated as "not defined".
				variable = source.CreateQueryFor(name, cardinality);
			}
			catch(System.Exception)
			{
			}
			return (variable != null)? true: false;
		}

		/// <summary> 定数の参照先テーブルがサブクエリまたは結合である場合 true を返却する。</summary>
		/// <param name="constants">ローカル定数</param>
		/// <returns></returns>
		private static bool __HasDerivedTable(ColumnSpec constants)
		{
			if(constants != null)
			{
				// Null constants, or a table that is neither a subquery nor a join, give false.
				IQueryClause table = constants.GetTable();
				if(table != null && (table.IsSubquery() || table.IsJoin()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>組込み関数を作成する</summary>
		/// <param name="source">リレーショナル ファクトリ</param>
		/// <param name="objname">関数名</param>
		/// <param name="isDummy">記名：ダミーは true</param>
		/// <returns></returns>
		private static IValueConverter __BuildInBulitIn(IQueryProvider source, string objname, bool isDummy)
		{
			IValueConverter result;
			// Each listed name gets a fresh instance, and the aggregates receive !isDummy. Other
			// names go to the provider at cardinality 1, and its exceptions propagate.
			if(TextUtil.EqualsIgnoreCase(objname, "CAST"))
			{
				result = new CastFunction();
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "CASE"))
			{
				result = new CaseFunction();
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "ISNULL"))
			{
				result = new IsNullFunction();
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "COUNT"))
			{
				result = new CountFunction(!isDummy);
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "COUNT_BIG"))
			{
				result = new BigCountFunction(!isDummy);
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "SUM"))
			{
				result = new SumFunction(!isDummy);
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "AVG"))
			{
				result = new AverageFunction(!isDummy);
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "MIN"))
			{
				result = new MinFunction(!isDummy);
			}
			else if(TextUtil.EqualsIgnoreCase(objname, "MAX"))
			{
				result = new MaxFunction(!isDummy);
			}
			else
			{
				result = source.CreateQueryFor(objname, 1);
			}
			return result;
		}

		/// <summary> 指定された関数を列挙から作成して返却する。</summary>
		/// <param name = "name">関数名</param>
		/// <returns>作成した関数</returns>
		private static IValueConverter __CreateFunction(string name)
		{
			IValueConverter result = null;

			if(TextUtil.EqualsIgnoreCase(name, "SUM"))
			{
				// Each call creates a new instance, so callers never share these objects.
				result = new FunctionDefinition("SUM", -99, 1, 1, true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "AVG"))
			{
				result = new FunctionDefinition("AVG", -99, 1, 1, true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "MIN"))
			{
				result = new FunctionDefinition("MIN", -99, 1, 1, true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "MAX"))
			{
				result = new FunctionDefinition("MAX", -99, 1, 1, true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "COUNT"))
			{
				result = new FunctionDefinition("COUNT", 11, 0, 1, true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "COUNT_BIG"))
			{
				result = new FunctionDefinition("COUNT_BIG", 12, 1, 1, true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "COUNT_DISTINCT"))
			{
				result = new FunctionDefinition("COUNT_DISTINCT", 11, 1, 1, true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "CASE"))
			{
				result = new CaseFunction(true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "CAST"))
			{
				result = new CastFunction(true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "EXPR"))
			{
				result = new ExpressionFunction(true);
			}
			else if(TextUtil.EqualsIgnoreCase(name, "ISNULL"))
			{
				result = new IsNullFunction(true);
			}
			else
			{
				// An unlisted name keeps -99 unless SYSTEM_FUNCS holds an entry under the name as
				// passed whose rank differs; that rank is then copied.
				int type = -99;
				if(SYSTEM_FUNCS.ContainsKey(name))
				{
					IValueConverter variable = SYSTEM_FUNCS.Get(name);
					if(variable != null && variable.GetRank() != -99)
					{
						type = variable.GetRank();
					}
				}
				// This final branch makes the method return a non-null converter for every name,
				// which the fallbacks in CreateFunctionCall and FindFunction rely on.
				result = new FunctionDefinition(name, type, 0, byte.MaxValue);
			}
			return result;
		}
	}
}
