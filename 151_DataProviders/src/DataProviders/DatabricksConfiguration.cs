/*
 * Holds process-wide settings for the Databricks provider and builds the authenticator chain for a
 * connection. The static constructor runs once and fills OptionStore with fixed settings,
 * TypeRegistry with three types and FunctionRegistry through RegisterFunctions. It then copies the
 * registered function names into an OptionStore entry, passes FunctionInfo2 entries to
 * FunctionRegistrar and appends nine query rewriters to QueryRewriteRegistry. CreateAuthenticator
 * chooses a token path from the AuthScheme property and wraps it in session and connection layers.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;

namespace DataProviders
{
	/// <summary>
	/// Every member is static, so the class is used without creating an instance.
	/// </summary>
	internal class DatabricksConfiguration
	{
		/// <summary>
		/// Maps upper-case, dot-qualified names to Type objects, not instances. Being public and
		/// static, it is shared by all code in the assembly and can be changed by any of it.
		/// </summary>
		public static TypeMap<string, Type> TypeRegistry;

		/// <summary>
		/// Set to null by the static constructor and given no other value here, so readers must
		/// handle null.
		/// </summary>
		public static TypeMap<string, Type> LegacyTypeRegistry;

		/// <summary>
		/// Maps a function name to either a FunctionInfo2 or an empty string. The static
		/// constructor treats the two kinds differently when it walks the map.
		/// </summary>
		public static TypeMap<string, object> FunctionRegistry;

		/// <summary>
		/// The values stored here are booleans, strings, string arrays, Type objects and one
		/// DatabricksDialect instance. All of them are shared by every reader of this static field.
		/// </summary>
		public static OptionStore OptionStore;

		/// <summary>
		/// Builds the layered authenticator for one connection. TokenCache is built over
		/// DefaultAuthenticator, and it either backs a TokenAuthenticator directly or goes through
		/// an OAuthFlow first. That authenticator is wrapped in SessionAuthenticator and then in
		/// AuthenticatedConnection, which is returned as IDatabricksMetadata. For example,
		/// AuthScheme OAuthU2M gives AuthenticatedConnection over SessionAuthenticator over
		/// TokenAuthenticator over OAuthFlow over TokenCache over DefaultAuthenticator.
		/// </summary>
		public static IDatabricksMetadata CreateAuthenticator(ConnectionProperties properties, ServiceContext serviceContext)
		{
			// The cast goes through object, so it compiles whatever the static type. At run time,
			// properties must actually be a DataContext, or an InvalidCastException is thrown
			// before anything else is built.
			ConnectionContext context = new ConnectionContext((DataContext)(object)properties);
			DatabricksDataContext dataContext = new DatabricksDataContext(context);
			IDatabricksMetadata defaultAuthenticator = new DefaultAuthenticator(context, dataContext);
			// One context object is passed to every layer built below, and this single TokenCache
			// is used by whichever branch runs.
			TokenCache tokenCache = new TokenCache(context, defaultAuthenticator);
			// The scheme is compared with KeywordValidator.QO against AzureAD first and OAuthU2M
			// second. Any value that QO matches to neither takes the plain token path.
			string authScheme = properties.LL("AuthScheme");
			IDatabricksMetadata authenticator = null;
			OAuthFlow flow;
			if (KeywordValidator.QO(authScheme, "AzureAD"))
			{
				flow = new OAuthFlow(context.K(), tokenCache);
				// The AzureAD and OAuthU2M branches build the same OAuthFlow and
				// TokenAuthenticator. They differ only in the value passed to flow.e: 2 here and 1
				// for OAuthU2M.
				flow.e(2);
				authenticator = new TokenAuthenticator(context.K(), flow);
			}
			else if (KeywordValidator.QO(authScheme, "OAuthU2M"))
			{
				// Both oI calls share one try with an empty catch. An exception from the first
				// call skips the second, either failure is ignored, and the OAuth flow is built
				// regardless.
				try
				{
					properties.oI("OAuthClientId", "******");
					properties.oI("OAuthClientSecret", "******");
				}
				catch (Exception)
				{
				}
				flow = new OAuthFlow(context.K(), tokenCache);
				flow.e(1);
				authenticator = new TokenAuthenticator(context.K(), flow);
			}
			else
			{
				// Without an OAuthFlow, the TokenAuthenticator receives the TokenCache directly.
				authenticator = new TokenAuthenticator(context.K(), tokenCache);
			}
			// SessionAuthenticator wraps whichever authenticator the branch chose, and
			// AuthenticatedConnection wraps that, so callers receive the outermost layer.
			IDatabricksMetadata session = new SessionAuthenticator((ConnectionProperties)context, authenticator);
			AuthenticatedConnection connection = new AuthenticatedConnection(context, session);
			return connection;
		}

		/// <summary>
		/// C# runs this once, before the first access to any static member, including
		/// CreateAuthenticator. An exception here would leave the type unusable for the rest of the
		/// application domain.
		/// </summary>
		static DatabricksConfiguration()
		{
			TypeRegistry = new TypeMap<string, Type>();
			LegacyTypeRegistry = null;
			FunctionRegistry = new TypeMap<string, object>();
			OptionStore = new OptionStore();
			// Boolean settings are boxed with an explicit object cast before being stored.
			OptionStore.i((ConfigKey)171, (object)true);
			OptionStore.i((ConfigKey)158, (object)true);
			OptionStore.i((ConfigKey)159, (object)true);
			OptionStore.i((ConfigKey)67, "`");
			OptionStore.i((ConfigKey)66, "`");
			OptionStore.i((ConfigKey)58, (object)true);
			OptionStore.i((ConfigKey)136, (object)true);
			OptionStore.i((ConfigKey)128, "database");
			OptionStore.i((ConfigKey)153, (object)true);
			OptionStore.i((ConfigKey)141, "Customized");
			OptionStore.i((ConfigKey)6, (object)true);
			OptionStore.i((ConfigKey)15, "General");
			// The local array variable is given a fresh array before each list setting. Because of
			// that, the array already stored under one key is not overwritten by the next list.
			string[] array = new string[17];
			array[0] = "ImplicitNaturalJoin";
			array[1] = "TableExprWithQuery";
			array[2] = "ConstantColumn";
			array[3] = "CriteriaWithNot";
			array[4] = "Criteria";
			array[5] = "MinimizeCriteria";
			array[6] = "ResolveTableAlias";
			array[7] = "FixUniqueAlias";
			array[8] = "CriteriaInJoin";
			array[9] = "AppendNestedQueryTableName";
			array[10] = "NestedJoin";
			array[11] = "PredictTrue";
			array[12] = "EquiInnerJoin";
			array[13] = "FunctionSubstitute";
			array[14] = "ReplaceAliasInGroupBy";
			array[15] = "ConstantInGroupBy";
			array[16] = "AnonymousAlias";
			// The seventeen names form one fixed-size array under a single key, so adding a name
			// means enlarging the array as well as adding an index.
			DatabricksConfiguration.OptionStore.i((ConfigKey)79, array);
			array = new string[4];
			// Four date-time patterns: two year-first with dashes and two day-first with dots,
			// each with and without a .SSS fraction. They are stored as plain strings for whatever
			// reads this key.
			array[0] = "yyyy-MM-dd HH:mm:ssZZZZ";
			array[1] = "yyyy-MM-dd HH:mm:ss.SSSZZZZ";
			array[2] = "dd.MM.yyyy HH:mm:ssZZZZ";
			array[3] = "dd.MM.yyyy HH:mm:ss.SSSZZZZ";
			DatabricksConfiguration.OptionStore.i((ConfigKey)93, array);
			// typeof stores the Type object itself, so no FeatureSupport or DateType instance is
			// created here.
			DatabricksConfiguration.OptionStore.i((ConfigKey)103, typeof(FeatureSupport));
			DatabricksConfiguration.OptionStore.i((ConfigKey)50, typeof(DateType));
			array = new string[2];
			array[0] = "Server";
			array[1] = "Database";
			DatabricksConfiguration.OptionStore.i((ConfigKey)74, array);
			DatabricksConfiguration.OptionStore.i((ConfigKey)19, (object)false);
			DatabricksConfiguration.OptionStore.i((ConfigKey)20, (object)false);
			DatabricksConfiguration.OptionStore.i((ConfigKey)21, (object)false);
			DatabricksConfiguration.OptionStore.i((ConfigKey)22, (object)false);
			DatabricksConfiguration.OptionStore.i((ConfigKey)23, (object)false);
			DatabricksConfiguration.OptionStore.i((ConfigKey)122, (object)false);
			DatabricksConfiguration.OptionStore.i((ConfigKey)163, (object)true);
			// Single-name lists are still wrapped in arrays, the same form used for the longer
			// lists under other keys.
			array = new string[1];
			array[0] = "PreBuildBatchParameters";
			DatabricksConfiguration.OptionStore.i((ConfigKey)84, array);
			DatabricksConfiguration.OptionStore.i((ConfigKey)155, (object)true);
			DatabricksConfiguration.OptionStore.i((ConfigKey)178, "*");
			// The one name stored here is the same literal that CreateAuthenticator compares
			// AuthScheme against in its second branch.
			array = new string[1];
			array[0] = "OAuthU2M";
			DatabricksConfiguration.OptionStore.i((ConfigKey)43, array);
			// Three upper-case names are mapped to the types of two authenticator classes and one
			// procedure class.
			TypeRegistry.e("MELMETRO.DATABRICKSADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(AzureAuthenticator));
			TypeRegistry.e("MELMETRO.DATABRICKSADOOPS.GETOAUTHACCESSTOKEN", typeof(OAuthAuthenticator));
			TypeRegistry.e("MELMETRO.DATABRICKSADOOPS.REFRESHOAUTHACCESSTOKEN", typeof(RefreshOAuthAccessTokenProcedure));
			// RegisterFunctions must run before the code below, which sizes functionNames from
			// FunctionRegistry and walks its entries.
			RegisterFunctions();
			// functionNames gets FunctionRegistry.F() slots, and index grows by one for each name
			// the enumerator yields. More names than slots throws IndexOutOfRangeException, and
			// fewer names leaves trailing null entries in the array stored under key 129.
			string[] functionNames = new string[DatabricksConfiguration.FunctionRegistry.F()];
			KeyEnumerator keys = DatabricksConfiguration.FunctionRegistry.B();
			int index = 0;
			string name;
			// Each name is written at the next index before its value is inspected, so
			// functionNames follows the enumeration order whatever the value type.
			while (keys.fd())
			{
				name = (string)keys.fL();
				functionNames[index] = name;
				// Entries stored as FunctionInfo2 are passed to FunctionRegistrar.Q. Empty-string
				// entries such as AND or CASE are copied into functionNames but skip this call.
				// The map is looked up twice per name, once for the type test and once for the
				// cast.
				if (DatabricksConfiguration.FunctionRegistry.B(name) is FunctionInfo2)
				{
					FunctionRegistrar.Q((FunctionInfo2)DatabricksConfiguration.FunctionRegistry.B(name));
				}
				index++;
			}
			DatabricksConfiguration.OptionStore.i((ConfigKey)129, functionNames);
			// Key 139 receives a single string rather than an array, unlike key 129 just above.
			DatabricksConfiguration.OptionStore.i((ConfigKey)139, "UnregisteredFunction");
			// One DatabricksDialect instance is created here and stored, so every reader of this
			// key gets the same object.
			DatabricksConfiguration.OptionStore.i((ConfigKey)53, new DatabricksDialect());
			DatabricksConfiguration.OptionStore.i((ConfigKey)138, (object)true);
			// The nine rewriters are appended to the static QueryRewriteRegistry.Rewriters
			// collection in this order. Because this constructor runs once, each one is added
			// once.
			QueryRewriteRegistry.Rewriters.Add(new InsertFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new LengthFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new TruncateFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new CurDateFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new CurrentTimeFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new CurTimeFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new DayNameFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new MonthNameFunctionRewriter());
			QueryRewriteRegistry.Rewriters.Add(new WeekFunctionRewriter());
		}

		/// <summary>
		/// Fills FunctionRegistry with a fixed catalogue of function names, ending with the symbols
		/// | and ~. Each FunctionInfo2 repeats its key as the first argument. The static
		/// constructor reads entries by key, so a mismatch between the two strings would not be
		/// caught here.
		/// </summary>
		private static void RegisterFunctions()
		{
			// Entries are added only while FunctionRegistry.F() is zero or below. The static
			// constructor calls this once, right after assigning a new TypeMap.
			if (DatabricksConfiguration.FunctionRegistry.F() <= 0)
			{
				// Entries take one of two forms: a FunctionInfo2 carrying the name and three
				// integers, or an empty string. The static constructor lists empty-string entries
				// by name but does not pass them to FunctionRegistrar.Q.
				DatabricksConfiguration.FunctionRegistry.e("ABS", new FunctionInfo2("ABS", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("ACOS", new FunctionInfo2("ACOS", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("ADD_MONTHS", new FunctionInfo2("ADD_MONTHS", 16, 2, 2));
				// Operators and keywords such as AND, CASE, IN, LIKE, NOT, OR and WHEN are
				// registered by name only, with an empty string.
				DatabricksConfiguration.FunctionRegistry.e("AND", "");
				DatabricksConfiguration.FunctionRegistry.e("APPROX_COUNT_DISTINCT", "");
				DatabricksConfiguration.FunctionRegistry.e("ARRAY", "");
				DatabricksConfiguration.FunctionRegistry.e("ARRAY_CONTAINS", new FunctionInfo2("ARRAY_CONTAINS", 3, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("ASCII", new FunctionInfo2("ASCII", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("ASIN", new FunctionInfo2("ASIN", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("ASSERT_TRUE", new FunctionInfo2("ASSERT_TRUE", -99, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("ATAN", new FunctionInfo2("ATAN", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("ATAN2", new FunctionInfo2("ATAN2", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("AVG", new FunctionInfo2("AVG", 13, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("BASE64", new FunctionInfo2("BASE64", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("BIN", new FunctionInfo2("BIN", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("BROUND", new FunctionInfo2("BROUND", 8, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("CASE", "");
				DatabricksConfiguration.FunctionRegistry.e("CBRT", new FunctionInfo2("CBRT", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("CEIL", new FunctionInfo2("CEIL", 12, 1, 1));
				// Several pairs are separate entries with identical arguments: CEIL and CEILING,
				// POW and POWER, SUBSTR and SUBSTRING, LCASE and LOWER, UCASE and UPPER, and SHA
				// and SHA1. Changing one alias leaves the other as it was.
				DatabricksConfiguration.FunctionRegistry.e("CEILING", new FunctionInfo2("CEILING", 12, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("COALESCE", new FunctionInfo2("COALESCE", 13, 2, 20));
				DatabricksConfiguration.FunctionRegistry.e("COLLECT_LIST", "");
				DatabricksConfiguration.FunctionRegistry.e("COLLECT_SET", "");
				DatabricksConfiguration.FunctionRegistry.e("CONCAT", new FunctionInfo2("CONCAT", 16, 2, 20));
				DatabricksConfiguration.FunctionRegistry.e("CONCAT_WS", new FunctionInfo2("CONCAT_WS", 16, 2, 20));
				DatabricksConfiguration.FunctionRegistry.e("CONV", new FunctionInfo2("CONV", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("CORR", new FunctionInfo2("CORR", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("COS", new FunctionInfo2("COS", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("COSH", "");
				DatabricksConfiguration.FunctionRegistry.e("COUNT", new FunctionInfo2("COUNT", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("COUNT_DISTINCT", "");
				DatabricksConfiguration.FunctionRegistry.e("COVAR_POP", new FunctionInfo2("COVAR_POP", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("COVAR_SAMP", new FunctionInfo2("COVAR_SAMP", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("CRC32", new FunctionInfo2("CRC32", 12, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("CUBE", "");
				DatabricksConfiguration.FunctionRegistry.e("CUME_DIST", "");
				DatabricksConfiguration.FunctionRegistry.e("CURRENT_DATABASE", "");
				DatabricksConfiguration.FunctionRegistry.e("CURRENT_USER", new FunctionInfo2("CURRENT_USER", 16, 0, 0));
				DatabricksConfiguration.FunctionRegistry.e("CURRENT_DATE", new FunctionInfo2("CURRENT_DATE", 5, 0, 0));
				DatabricksConfiguration.FunctionRegistry.e("CURRENT_TIMESTAMP", new FunctionInfo2("CURRENT_TIMESTAMP", 5, 0, 0));
				DatabricksConfiguration.FunctionRegistry.e("DATE_ADD", new FunctionInfo2("DATE_ADD", 5, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("DATE_FORMAT", new FunctionInfo2("DATE_FORMAT", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("DATE_SUB", new FunctionInfo2("DATE_SUB", 5, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("DATEDIFF", new FunctionInfo2("DATEDIFF", 11, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("DAY", new FunctionInfo2("DAY", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("DAYOFMONTH", new FunctionInfo2("DAYOFMONTH", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("DAYOFYEAR", new FunctionInfo2("DAYOFYEAR", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("DECODE", new FunctionInfo2("DECODE", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("DEGREES", new FunctionInfo2("DEGREES", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("DENSE_RANK", "");
				DatabricksConfiguration.FunctionRegistry.e("DISTINCT", new FunctionInfo2("DISTINCT", -99, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("E", new FunctionInfo2("E", 8, 0, 0));
				DatabricksConfiguration.FunctionRegistry.e("ELT", new FunctionInfo2("ELT", 16, 2, 20));
				DatabricksConfiguration.FunctionRegistry.e("ENCODE", new FunctionInfo2("ENCODE", 1, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("EXP", new FunctionInfo2("EXP", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("EXPLODE", "");
				DatabricksConfiguration.FunctionRegistry.e("EXPM1", "");
				DatabricksConfiguration.FunctionRegistry.e("EXTRACT", new FunctionInfo2("EXTRACT", 11, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("FACTORIAL", new FunctionInfo2("FACTORIAL", 12, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("FIND_IN_SET", new FunctionInfo2("FIND_IN_SET", 11, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("FIRST", "");
				DatabricksConfiguration.FunctionRegistry.e("FIRST_VALUE", "");
				DatabricksConfiguration.FunctionRegistry.e("FLOOR", new FunctionInfo2("FLOOR", 12, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("FORMAT_NUMBER", new FunctionInfo2("FORMAT_NUMBER", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("FORMAT_STRING", new FunctionInfo2("FORMAT_STRING", 16, 0, 4));
				DatabricksConfiguration.FunctionRegistry.e("FROM_UNIXTIME", new FunctionInfo2("FROM_UNIXTIME", 16, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("FROM_UTC_TIMESTAMP", new FunctionInfo2("FROM_UTC_TIMESTAMP", 16, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("GET_JSON_OBJECT", new FunctionInfo2("GET_JSON_OBJECT", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("GREATEST", "");
				DatabricksConfiguration.FunctionRegistry.e("GROUPING", "");
				DatabricksConfiguration.FunctionRegistry.e("GROUPING_ID", "");
				DatabricksConfiguration.FunctionRegistry.e("HASH", "");
				DatabricksConfiguration.FunctionRegistry.e("HEX", new FunctionInfo2("HEX", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("HOUR", new FunctionInfo2("HOUR", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("HYPOT", "");
				DatabricksConfiguration.FunctionRegistry.e("IF", "");
				DatabricksConfiguration.FunctionRegistry.e("IFNULL", "");
				DatabricksConfiguration.FunctionRegistry.e("IN", "");
				DatabricksConfiguration.FunctionRegistry.e("INITCAP", new FunctionInfo2("INITCAP", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("INLINE", "");
				DatabricksConfiguration.FunctionRegistry.e("INPUT_FILE_NAME", "");
				DatabricksConfiguration.FunctionRegistry.e("INSTR", new FunctionInfo2("INSTR", 11, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("ISNAN", "");
				DatabricksConfiguration.FunctionRegistry.e("ISNOTNULL", new FunctionInfo2("ISNOTNULL", 3, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("ISNULL", new FunctionInfo2("ISNULL", 3, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("JAVA_METHOD", "");
				DatabricksConfiguration.FunctionRegistry.e("JSON_TUPLE", "");
				DatabricksConfiguration.FunctionRegistry.e("KURTOSIS", "");
				DatabricksConfiguration.FunctionRegistry.e("LAG", "");
				DatabricksConfiguration.FunctionRegistry.e("LAST", "");
				DatabricksConfiguration.FunctionRegistry.e("LAST_DAY", new FunctionInfo2("LAST_DAY", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("LAST_VALUE", "");
				DatabricksConfiguration.FunctionRegistry.e("LCASE", new FunctionInfo2("LCASE", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("LEAD", "");
				DatabricksConfiguration.FunctionRegistry.e("LEAST", "");
				DatabricksConfiguration.FunctionRegistry.e("LENGTH", new FunctionInfo2("LENGTH", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("LEVENSHTEIN", new FunctionInfo2("LEVENSHTEIN", 11, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("LIKE", "");
				DatabricksConfiguration.FunctionRegistry.e("LN", new FunctionInfo2("LN", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("LOCATE", new FunctionInfo2("LOCATE", 11, 2, 3));
				DatabricksConfiguration.FunctionRegistry.e("LOG", new FunctionInfo2("LOG", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("LOG10", new FunctionInfo2("LOG10", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("LOG1P", "");
				DatabricksConfiguration.FunctionRegistry.e("LOG2", new FunctionInfo2("LOG2", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("LOWER", new FunctionInfo2("LOWER", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("LPAD", new FunctionInfo2("LPAD", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("LTRIM", new FunctionInfo2("LTRIM", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MAP", "");
				DatabricksConfiguration.FunctionRegistry.e("MAP_KEYS", new FunctionInfo2("MAP_KEYS", 13, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MAP_VALUES", new FunctionInfo2("MAP_VALUES", 13, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MAX", new FunctionInfo2("MAX", 13, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MD5", new FunctionInfo2("MD5", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MEAN", "");
				DatabricksConfiguration.FunctionRegistry.e("MIN", new FunctionInfo2("MIN", 13, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MINUTE", new FunctionInfo2("MINUTE", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MONOTONICALLY_INCREASING_ID", "");
				DatabricksConfiguration.FunctionRegistry.e("MONTH", new FunctionInfo2("MONTH", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("MONTHS_BETWEEN", new FunctionInfo2("MONTHS_BETWEEN", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("NAMED_STRUCT", "");
				DatabricksConfiguration.FunctionRegistry.e("NANVL", "");
				DatabricksConfiguration.FunctionRegistry.e("NEGATIVE", new FunctionInfo2("NEGATIVE", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("NEXT_DAY", new FunctionInfo2("NEXT_DAY", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("NOT", "");
				DatabricksConfiguration.FunctionRegistry.e("NOW", new FunctionInfo2("NOW", 6, 0, 0));
				DatabricksConfiguration.FunctionRegistry.e("NTILE", new FunctionInfo2("NTILE", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("NULLIF", new FunctionInfo2("NULLIF", 13, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("NVL", new FunctionInfo2("NVL", 13, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("NVL2", new FunctionInfo2("NVL2", 13, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("OR", "");
				DatabricksConfiguration.FunctionRegistry.e("PARSE_URL", new FunctionInfo2("PARSE_URL", 16, 2, 3));
				DatabricksConfiguration.FunctionRegistry.e("PERCENT_RANK", "");
				DatabricksConfiguration.FunctionRegistry.e("PI", new FunctionInfo2("PI", 8, 0, 0));
				DatabricksConfiguration.FunctionRegistry.e("PMOD", new FunctionInfo2("PMOD", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("POSEXPLODE", "");
				DatabricksConfiguration.FunctionRegistry.e("POSITIVE", new FunctionInfo2("POSITIVE", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("POW", new FunctionInfo2("POW", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("POWER", new FunctionInfo2("POWER", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("PRINTF", new FunctionInfo2("PRINTF", 16, 2, 20));
				DatabricksConfiguration.FunctionRegistry.e("QUARTER", "");
				DatabricksConfiguration.FunctionRegistry.e("RADIANS", new FunctionInfo2("RADIANS", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("RAND", new FunctionInfo2("RAND", 8, 0, 1));
				DatabricksConfiguration.FunctionRegistry.e("RANDN", "");
				DatabricksConfiguration.FunctionRegistry.e("RANK", "");
				DatabricksConfiguration.FunctionRegistry.e("REFLECT", "");
				DatabricksConfiguration.FunctionRegistry.e("REGEXP_EXTRACT", new FunctionInfo2("REGEXP_EXTRACT", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("REGEXP_REPLACE", new FunctionInfo2("REGEXP_REPLACE", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("REPEAT", new FunctionInfo2("REPEAT", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("REPLACE", new FunctionInfo2("REPLACE", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("REVERSE", new FunctionInfo2("REVERSE", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("RINT", "");
				DatabricksConfiguration.FunctionRegistry.e("RLIKE", "");
				DatabricksConfiguration.FunctionRegistry.e("ROLLUP", "");
				DatabricksConfiguration.FunctionRegistry.e("ROUND", new FunctionInfo2("ROUND", 8, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("ROW_NUMBER", "");
				DatabricksConfiguration.FunctionRegistry.e("RPAD", new FunctionInfo2("RPAD", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("RTRIM", new FunctionInfo2("RTRIM", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SECOND", new FunctionInfo2("SECOND", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SENTENCES", new FunctionInfo2("SENTENCES", 13, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("SHA", new FunctionInfo2("SHA", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SHA1", new FunctionInfo2("SHA1", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SHA2", new FunctionInfo2("SHA2", 16, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("SHIFTLEFT", new FunctionInfo2("SHIFTLEFT", 12, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("SHIFTRIGHT", new FunctionInfo2("SHIFTRIGHT", 12, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("SHIFTRIGHTUNSIGNED", new FunctionInfo2("SHIFTRIGHTUNSIGNED", 12, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("SIGN", new FunctionInfo2("SIGN", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SIGNUM", "");
				DatabricksConfiguration.FunctionRegistry.e("SIN", new FunctionInfo2("SIN", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SINH", new FunctionInfo2("SINH", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SIZE", new FunctionInfo2("SIZE", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SKEWNESS", "");
				DatabricksConfiguration.FunctionRegistry.e("SORT_ARRAY", new FunctionInfo2("SORT_ARRAY", 13, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SOUNDEX", new FunctionInfo2("SOUNDEX", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("SPACE", "");
				DatabricksConfiguration.FunctionRegistry.e("SPARK_PARTITION_ID", "");
				DatabricksConfiguration.FunctionRegistry.e("SPLIT", new FunctionInfo2("SPLIT", 13, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("SQRT", new FunctionInfo2("SQRT", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("STACK", "");
				DatabricksConfiguration.FunctionRegistry.e("STD", "");
				DatabricksConfiguration.FunctionRegistry.e("STDDEV", new FunctionInfo2("STDDEV", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("STDDEV_POP", new FunctionInfo2("STDDEV_POP", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("STDDEV_SAMP", new FunctionInfo2("STDDEV_SAMP", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("STRUCT", "");
				DatabricksConfiguration.FunctionRegistry.e("SUBSTR", new FunctionInfo2("SUBSTR", 16, 2, 3));
				DatabricksConfiguration.FunctionRegistry.e("SUBSTRING", new FunctionInfo2("SUBSTRING", 16, 2, 3));
				DatabricksConfiguration.FunctionRegistry.e("SUBSTRING_INDEX", new FunctionInfo2("SUBSTRING_INDEX", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("SUM", new FunctionInfo2("SUM", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("TAN", new FunctionInfo2("TAN", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("TANH", new FunctionInfo2("TANH", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("TO_DATE", new FunctionInfo2("TO_DATE", 5, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("TO_UNIX_TIMESTAMP", new FunctionInfo2("TO_UNIX_TIMESTAMP", 12, 0, 2));
				DatabricksConfiguration.FunctionRegistry.e("TO_UTC_TIMESTAMP", new FunctionInfo2("TO_UTC_TIMESTAMP", 6, 1, 2));
				DatabricksConfiguration.FunctionRegistry.e("TRANSLATE", new FunctionInfo2("TRANSLATE", 16, 3, 3));
				DatabricksConfiguration.FunctionRegistry.e("TRIM", new FunctionInfo2("TRIM", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("TRUNC", new FunctionInfo2("TRUNC", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("UCASE", new FunctionInfo2("UCASE", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("UNBASE64", new FunctionInfo2("UNBASE64", 1, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("UNHEX", new FunctionInfo2("UNHEX", 1, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("UNIX_TIMESTAMP", new FunctionInfo2("UNIX_TIMESTAMP", 12, 0, 2));
				DatabricksConfiguration.FunctionRegistry.e("UPPER", new FunctionInfo2("UPPER", 16, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("VAR_POP", new FunctionInfo2("VAR_POP", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("VAR_SAMP", new FunctionInfo2("VAR_SAMP", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("VARIANCE", new FunctionInfo2("VARIANCE", 8, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("WEEKOFYEAR", new FunctionInfo2("WEEKOFYEAR", 11, 1, 1));
				DatabricksConfiguration.FunctionRegistry.e("WHEN", "");
				DatabricksConfiguration.FunctionRegistry.e("WINDOW", "");
				// Each XPATH variant is its own entry with its own second argument, so a new
				// variant means a new line here.
				DatabricksConfiguration.FunctionRegistry.e("XPATH", new FunctionInfo2("XPATH", 13, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_BOOLEAN", new FunctionInfo2("XPATH_BOOLEAN", 3, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_DOUBLE", new FunctionInfo2("XPATH_DOUBLE", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_FLOAT", new FunctionInfo2("XPATH_FLOAT", 15, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_INT", new FunctionInfo2("XPATH_INT", 11, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_LONG", new FunctionInfo2("XPATH_LONG", 12, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_NUMBER", new FunctionInfo2("XPATH_NUMBER", 8, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_SHORT", new FunctionInfo2("XPATH_SHORT", 10, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("XPATH_STRING", new FunctionInfo2("XPATH_STRING", 16, 2, 2));
				DatabricksConfiguration.FunctionRegistry.e("YEAR", new FunctionInfo2("YEAR", 11, 1, 1));
				// The symbols | and ~ are keys like any name. Because they are stored with empty
				// strings, they appear in functionNames without reaching FunctionRegistrar.Q.
				DatabricksConfiguration.FunctionRegistry.e("|", "");
				DatabricksConfiguration.FunctionRegistry.e("~", "");
			}
		}
	}
}
