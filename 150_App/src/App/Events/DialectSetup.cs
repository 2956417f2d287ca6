/*
 * Sets up a query dialect. BuildTranslator chains translation stages over one client context. The
 * static constructor fills the shared static TypeMap, FunctionTable and Options once, registers a
 * paging rewriter and appends function-renaming translators to RewriteRules.o. Function names are
 * copied from FunctionTable into Options only after RegisterFunctions runs, so the table must be
 * filled before that copy. The small translator classes each match one function name and rebuild
 * the call under another name. ConnectionSettings holds connection defaults, and
 * DisplayDataTypeMapper picks a column's display type from a stored value.
 */
using System;
namespace App.Events
{
	/// <summary>
	/// Holds the dialect's shared static state, all of it set in the static constructor. The
	/// runtime runs that constructor once, before the first access to any static member, so callers
	/// of BuildTranslator and readers of Options see it already filled.
	/// </summary>
	internal class DialectSetup
	{
		/// <summary>
		/// Builds the chain innermost first: each stage wraps the one built before it, and the
		/// outermost OutputStage is returned. With mode equal to TranslationMode.f, a PagingStage
		/// sits between TableStage and OutputStage. Any other mode leaves it out, giving Output
		/// over Table over Criteria over Join over Column.
		/// </summary>
		public static ConnectionHandle BuildTranslator(IConnectionNotifier notifier, TranslationMode mode)
		{
			// An explicit cast, so a notifier that does not implement IHiveClient throws
			// InvalidCastException before any stage exists. This one ClientProvider is handed to
			// every stage, directly or by cast, except TableStage.
			ClientProvider context = new ClientProvider((IHiveClient)notifier);
			if (mode == TranslationMode.f)
			{
				ColumnStage columns = new ColumnStage(context);
				JoinStage joins = new JoinStage(context, columns);
				CriteriaStage criteria = new CriteriaStage(context, joins);
				// TableStage is the only stage built from context.H() rather than from the context
				// itself.
				TableStage tables = new TableStage(context.H(), criteria);
				// Only in this branch: the paging stage wraps TableStage, and OutputStage then
				// wraps the paging stage instead of TableStage.
				PagingStage paging = new PagingStage((IConnectionNotifier)context, tables);
				OutputStage output = new OutputStage(context, paging);
				return output;
			}
			else
			{
				// The first four stages are built exactly as in the other branch, so any edit to
				// them has to be made in both places.
				ColumnStage columns = new ColumnStage(context);
				JoinStage joins = new JoinStage(context, columns);
				CriteriaStage criteria = new CriteriaStage(context, joins);
				TableStage tables = new TableStage(context.H(), criteria);
				OutputStage output = new OutputStage(context, tables);
				return output;
			}
		}
		/// <summary>
		/// Order matters here. The collections are created first, then the options are set.
		/// RegisterFunctions fills FunctionTable before its names are gathered, and the rewriter
		/// and translators are registered last.
		/// </summary>
		static DialectSetup()
		{
			TypeMap = new StringMap<string, System.Type>();
			// Unlike TypeMap, CustomTypes is left null, so any reader must handle null before
			// using it.
			CustomTypes = null;
			FunctionTable = new StringMap<string, object>();
			Options = new OptionMap();
			// Option keys are plain integers cast to OptionKey. Each call pairs a key with a
			// boolean, string, string array or Type value.
			Options.y((OptionKey)171, (object)true);
			Options.y((OptionKey)159, (object)true);
			Options.y((OptionKey)67, (object)"`");
			Options.y((OptionKey)66, (object)"`");
			Options.y((OptionKey)58, (object)true);
			Options.y((OptionKey)136, (object)true);
			Options.y((OptionKey)128, (object)"database");
			Options.y((OptionKey)141, (object)"Customized");
			Options.y((OptionKey)6, (object)true);
			Options.y((OptionKey)15, (object)"General");
			// This local refers to the same object as Options. The rewrite-name array below goes
			// into it under key 79.
			OptionMap rewriteOptions = Options;
			int rewriteKey = 79;
			// The eighteen names are stored as one array value in this order, so readers of key 79
			// get them in exactly this sequence.
			string[] rewrites = new string[18]
			{
				"ImplicitNaturalJoin",
				"TableExprWithQuery",
				"ConstantColumn",
				"Distinct",
				"CriteriaWithNot",
				"Criteria",
				"MinimizeCriteria",
				"ResolveTableAlias",
				"FixUniqueAlias",
				"CriteriaInJoin",
				"OperationExpression",
				"AppendNestedQueryTableName",
				"NestedJoin",
				"PredictTrue",
				"EquiInnerJoin",
				"FunctionSubstitute",
				"ReplaceAliasInGroupBy",
				"AnonymousAlias"
			};
			rewriteOptions.y((OptionKey)rewriteKey, (object)rewrites);
			// These two calls store Type objects, not instances. DisplayDataTypeMapper is the
			// class defined at the end of this file.
			Options.y((OptionKey)103, (object)typeof(DialectTypeMapper));
			Options.y((OptionKey)50, (object)typeof(DisplayDataTypeMapper));
			OptionMap propertyOptions = Options;
			int propertyKey = 74;
			// A two-element array of property names, stored as a single value under key 74.
			string[] properties = new string[2]
			{
				"Server",
				"Database"
			};
			propertyOptions.y((OptionKey)propertyKey, (object)properties);
			Options.y((OptionKey)19, (object)false);
			Options.y((OptionKey)20, (object)false);
			Options.y((OptionKey)21, (object)false);
			Options.y((OptionKey)22, (object)false);
			Options.y((OptionKey)23, (object)false);
			Options.y((OptionKey)122, (object)false);
			Options.y((OptionKey)163, (object)true);
			OptionMap batchOptions = Options;
			int batchKey = 84;
			// A one-element array, still stored as an array rather than a bare string under key
			// 84.
			string[] batchSteps = new string[1]
			{
				"PreBuildBatchParameters"
			};
			batchOptions.y((OptionKey)batchKey, (object)batchSteps);
			Options.y((OptionKey)155, (object)true);
			Options.y((OptionKey)138, (object)true);
			// Both values are .NET custom date/time patterns. The first writes a full timestamp
			// with seven fractional-second digits; the second writes the date only.
			Options.y((OptionKey)132, (object)"yyyy-MM-dd HH:mm:ss.fffffff");
			Options.y((OptionKey)134, (object)"yyyy-MM-dd");
			// Must run before the array below is sized and filled. Otherwise the enumeration would
			// happen before any function was registered.
			RegisterFunctions();
			// Collects every key of FunctionTable, in enumeration order, into functionNames, with
			// num as the write index.
			string[] functionNames = new string[FunctionTable.V()];
			RegistryEnumerator enumerator = FunctionTable.Q();
			int num = 0;
			while (enumerator.Mt())
			{
				string functionName = (string)enumerator.Mu();
				functionNames[num] = functionName;
				// Only FunctionSpec values are passed to FunctionSpecValidator.T. Entries
				// registered with a plain string skip validation, but their names are still
				// collected. FunctionTable.s is looked up twice for the same name.
				if (FunctionTable.s(functionName) is FunctionSpec)
				{
					FunctionSpecValidator.T((FunctionSpec)FunctionTable.s(functionName));
				}
				num++;
			}
			// Stored after the loop, so the array is fully written when it is handed to Options.
			Options.y((OptionKey)129, (object)functionNames);
			Options.y((OptionKey)139, (object)"UnregisteredFunction");
			// This string equals what MySqlNoOffsetPaging.GetName returns for the rewriter
			// registered on the next line; keep the two in step.
			Options.y((OptionKey)53, (object)"MySQLNoOffset");
			TranslatorRegistry.V((QueryRewriter)new MySqlNoOffsetPaging());
			// The translators below are appended in this order. Each one's Matches picks one
			// source function name, and its Translate emits a FunctionExpression under a different
			// name.
			RewriteRules.o.Add(new CharLengthTranslator());
			RewriteRules.o.Add(new CurrentDateTranslator());
			RewriteRules.o.Add(new CurrentTimeTranslator());
			RewriteRules.o.Add(new NullFunctionTranslator());
			RewriteRules.o.Add(new MathFunctionTranslator());
			RewriteRules.o.Add(new StringFunctionTranslator());
		}
		public static StringMap<string, System.Type> TypeMap;
		public static StringMap<string, System.Type> CustomTypes;
		public static StringMap<string, object> FunctionTable;
		public static OptionMap Options;
		/// <summary>
		/// Fills FunctionTable in ordinal key order, ending with | and ~. The whole block runs only
		/// when FunctionTable.V() is zero or less. Each entry is either a FunctionSpec built from
		/// the name and three integers, or a plain string.
		/// </summary>
		private static void RegisterFunctions()
		{
			if (FunctionTable.V() <= 0)
			{
				// Each FunctionSpec repeats its own key as its first argument, so both must change
				// together when an entry is renamed or added.
				FunctionTable.D("ABS", new FunctionSpec("ABS", 8, 1, 1));
				FunctionTable.D("ACOS", new FunctionSpec("ACOS", 8, 1, 1));
				FunctionTable.D("ADD_MONTHS", new FunctionSpec("ADD_MONTHS", 16, 2, 2));
				// Names registered with a string instead of a FunctionSpec still appear in the
				// function-name array. The static constructor's loop does not send them to
				// FunctionSpecValidator.T.
				FunctionTable.D("AND", "");
				FunctionTable.D("APPROX_COUNT_DISTINCT", "");
				FunctionTable.D("ARRAY", "");
				FunctionTable.D("ARRAY_CONTAINS", new FunctionSpec("ARRAY_CONTAINS", 3, 1, 2));
				FunctionTable.D("ASCII", new FunctionSpec("ASCII", 11, 1, 1));
				FunctionTable.D("ASIN", new FunctionSpec("ASIN", 8, 1, 1));
				FunctionTable.D("ASSERT_TRUE", new FunctionSpec("ASSERT_TRUE", -99, 1, 1));
				FunctionTable.D("ATAN", new FunctionSpec("ATAN", 8, 1, 1));
				FunctionTable.D("AVG", new FunctionSpec("AVG", 13, 1, 1));
				FunctionTable.D("BASE64", new FunctionSpec("BASE64", 16, 1, 1));
				FunctionTable.D("BIN", new FunctionSpec("BIN", 16, 1, 1));
				FunctionTable.D("BROUND", new FunctionSpec("BROUND", 8, 1, 2));
				FunctionTable.D("CASE", "");
				FunctionTable.D("CBRT", new FunctionSpec("CBRT", 8, 1, 1));
				FunctionTable.D("CEIL", new FunctionSpec("CEIL", 12, 1, 1));
				FunctionTable.D("CEILING", new FunctionSpec("CEILING", 12, 1, 1));
				FunctionTable.D("COALESCE", new FunctionSpec("COALESCE", 13, 2, 20));
				FunctionTable.D("COLLECT_LIST", "");
				FunctionTable.D("COLLECT_SET", "");
				FunctionTable.D("CONCAT", new FunctionSpec("CONCAT", 16, 2, 20));
				FunctionTable.D("CONCAT_WS", new FunctionSpec("CONCAT_WS", 16, 2, 20));
				FunctionTable.D("CONV", new FunctionSpec("CONV", 16, 3, 3));
				FunctionTable.D("CORR", new FunctionSpec("CORR", 8, 2, 2));
				FunctionTable.D("COS", new FunctionSpec("COS", 8, 1, 1));
				FunctionTable.D("COSH", "");
				FunctionTable.D("COUNT", new FunctionSpec("COUNT", 11, 1, 1));
				FunctionTable.D("COUNT_DISTINCT", "");
				FunctionTable.D("COVAR_POP", new FunctionSpec("COVAR_POP", 8, 2, 2));
				FunctionTable.D("COVAR_SAMP", new FunctionSpec("COVAR_SAMP", 8, 2, 2));
				FunctionTable.D("CRC32", new FunctionSpec("CRC32", 12, 1, 1));
				FunctionTable.D("CUBE", "");
				FunctionTable.D("CUME_DIST", "");
				FunctionTable.D("CURRENT_DATABASE", "");
				FunctionTable.D("CURRENT_USER", new FunctionSpec("CURRENT_USER", 16, 0, 0));
				FunctionTable.D("CURRENT_DATE", new FunctionSpec("CURRENT_DATE", 5, 0, 0));
				FunctionTable.D("CURRENT_TIMESTAMP", new FunctionSpec("CURRENT_TIMESTAMP", 5, 0, 0));
				FunctionTable.D("DATE_FORMAT", new FunctionSpec("DATE_FORMAT", 16, 2, 2));
				FunctionTable.D("DATE_SUB", new FunctionSpec("DATE_SUB", 5, 2, 2));
				FunctionTable.D("DAY", new FunctionSpec("DAY", 11, 1, 1));
				FunctionTable.D("DAYOFMONTH", new FunctionSpec("DAYOFMONTH", 11, 1, 1));
				FunctionTable.D("DECODE", new FunctionSpec("DECODE", 16, 2, 2));
				FunctionTable.D("DEGREES", new FunctionSpec("DEGREES", 8, 1, 1));
				FunctionTable.D("DENSE_RANK", "");
				FunctionTable.D("DISTINCT", new FunctionSpec("DISTINCT", -99, 1, 1));
				FunctionTable.D("E", new FunctionSpec("E", 8, 0, 0));
				FunctionTable.D("ELT", new FunctionSpec("ELT", 16, 2, 20));
				FunctionTable.D("ENCODE", new FunctionSpec("ENCODE", 1, 2, 2));
				FunctionTable.D("EXP", new FunctionSpec("EXP", 8, 1, 1));
				FunctionTable.D("EXPLODE", "");
				FunctionTable.D("EXPM1", "");
				FunctionTable.D("FACTORIAL", new FunctionSpec("FACTORIAL", 12, 1, 1));
				FunctionTable.D("FIND_IN_SET", new FunctionSpec("FIND_IN_SET", 11, 2, 2));
				FunctionTable.D("FIRST", "");
				FunctionTable.D("FIRST_VALUE", "");
				FunctionTable.D("FLOOR", new FunctionSpec("FLOOR", 12, 1, 1));
				FunctionTable.D("FORMAT_NUMBER", new FunctionSpec("FORMAT_NUMBER", 16, 2, 2));
				FunctionTable.D("FROM_UNIXTIME", new FunctionSpec("FROM_UNIXTIME", 16, 1, 2));
				FunctionTable.D("FROM_UTC_TIMESTAMP", new FunctionSpec("FROM_UTC_TIMESTAMP", 16, 1, 2));
				FunctionTable.D("GET_JSON_OBJECT", new FunctionSpec("GET_JSON_OBJECT", 16, 2, 2));
				FunctionTable.D("GREATEST", "");
				FunctionTable.D("GROUPING", "");
				FunctionTable.D("GROUPING_ID", "");
				FunctionTable.D("HASH", "");
				FunctionTable.D("HEX", new FunctionSpec("HEX", 16, 1, 1));
				FunctionTable.D("HOUR", new FunctionSpec("HOUR", 11, 1, 1));
				FunctionTable.D("HYPOT", "");
				FunctionTable.D("IF", "");
				FunctionTable.D("IFNULL", "");
				FunctionTable.D("IN", "");
				FunctionTable.D("INITCAP", new FunctionSpec("INITCAP", 16, 1, 1));
				FunctionTable.D("INLINE", "");
				FunctionTable.D("INPUT_FILE_NAME", "");
				FunctionTable.D("INSTR", new FunctionSpec("INSTR", 11, 2, 2));
				FunctionTable.D("ISNAN", "");
				FunctionTable.D("ISNOTNULL", new FunctionSpec("ISNOTNULL", 3, 1, 1));
				FunctionTable.D("ISNULL", new FunctionSpec("ISNULL", 3, 1, 1));
				FunctionTable.D("JAVA_METHOD", "");
				FunctionTable.D("JSON_TUPLE", "");
				FunctionTable.D("KURTOSIS", "");
				FunctionTable.D("LAG", "");
				FunctionTable.D("LAST", "");
				FunctionTable.D("LAST_DAY", new FunctionSpec("LAST_DAY", 16, 1, 1));
				FunctionTable.D("LAST_VALUE", "");
				FunctionTable.D("LCASE", new FunctionSpec("LCASE", 16, 1, 1));
				FunctionTable.D("LEAD", "");
				FunctionTable.D("LEAST", "");
				FunctionTable.D("LENGTH", new FunctionSpec("LENGTH", 11, 1, 1));
				FunctionTable.D("LEVENSHTEIN", new FunctionSpec("LEVENSHTEIN", 11, 2, 2));
				FunctionTable.D("LIKE", "");
				FunctionTable.D("LN", new FunctionSpec("LN", 8, 1, 1));
				FunctionTable.D("LOCATE", new FunctionSpec("LOCATE", 11, 2, 3));
				FunctionTable.D("LOG", new FunctionSpec("LOG", 8, 2, 2));
				FunctionTable.D("LOG10", new FunctionSpec("LOG10", 8, 1, 1));
				FunctionTable.D("LOG1P", "");
				FunctionTable.D("LOG2", new FunctionSpec("LOG2", 8, 1, 1));
				FunctionTable.D("LOWER", new FunctionSpec("LOWER", 16, 1, 1));
				FunctionTable.D("LPAD", new FunctionSpec("LPAD", 16, 3, 3));
				FunctionTable.D("LTRIM", new FunctionSpec("LTRIM", 16, 1, 1));
				FunctionTable.D("MAP", "");
				FunctionTable.D("MAP_KEYS", new FunctionSpec("MAP_KEYS", 13, 1, 1));
				FunctionTable.D("MAP_VALUES", new FunctionSpec("MAP_VALUES", 13, 1, 1));
				FunctionTable.D("MAX", new FunctionSpec("MAX", 13, 1, 1));
				FunctionTable.D("MD5", new FunctionSpec("MD5", 16, 1, 1));
				FunctionTable.D("MEAN", "");
				FunctionTable.D("MIN", new FunctionSpec("MIN", 13, 1, 1));
				FunctionTable.D("MINUTE", new FunctionSpec("MINUTE", 11, 1, 1));
				FunctionTable.D("MONOTONICALLY_INCREASING_ID", "");
				FunctionTable.D("MONTH", new FunctionSpec("MONTH", 11, 1, 1));
				FunctionTable.D("MONTHS_BETWEEN", new FunctionSpec("MONTHS_BETWEEN", 8, 2, 2));
				FunctionTable.D("NAMED_STRUCT", "");
				FunctionTable.D("NANVL", "");
				FunctionTable.D("NEGATIVE", new FunctionSpec("NEGATIVE", 8, 1, 1));
				FunctionTable.D("NEXT_DAY", new FunctionSpec("NEXT_DAY", 16, 2, 2));
				FunctionTable.D("NOT", "");
				FunctionTable.D("NTILE", new FunctionSpec("NTILE", 11, 1, 1));
				FunctionTable.D("NULLIF", new FunctionSpec("NULLIF", 13, 2, 2));
				FunctionTable.D("NVL", new FunctionSpec("NVL", 13, 2, 2));
				FunctionTable.D("OR", "");
				FunctionTable.D("PARSE_URL", new FunctionSpec("PARSE_URL", 16, 2, 3));
				FunctionTable.D("PERCENT_RANK", "");
				FunctionTable.D("PI", new FunctionSpec("PI", 8, 0, 0));
				FunctionTable.D("PMOD", new FunctionSpec("PMOD", 8, 2, 2));
				FunctionTable.D("POSEXPLODE", "");
				FunctionTable.D("POSITIVE", new FunctionSpec("POSITIVE", 8, 1, 1));
				FunctionTable.D("POW", new FunctionSpec("POW", 8, 2, 2));
				FunctionTable.D("POWER", new FunctionSpec("POWER", 8, 2, 2));
				FunctionTable.D("PRINTF", new FunctionSpec("PRINTF", 16, 2, 20));
				FunctionTable.D("QUARTER", "");
				FunctionTable.D("RADIANS", new FunctionSpec("RADIANS", 8, 1, 1));
				FunctionTable.D("RAND", new FunctionSpec("RAND", 8, 0, 1));
				FunctionTable.D("RANDN", "");
				FunctionTable.D("RANK", "");
				FunctionTable.D("REFLECT", "");
				FunctionTable.D("REGEXP_EXTRACT", new FunctionSpec("REGEXP_EXTRACT", 16, 3, 3));
				FunctionTable.D("REGEXP_REPLACE", new FunctionSpec("REGEXP_REPLACE", 16, 3, 3));
				FunctionTable.D("REPEAT", new FunctionSpec("REPEAT", 16, 2, 2));
				FunctionTable.D("REPLACE", new FunctionSpec("REPLACE", 16, 3, 3));
				FunctionTable.D("REVERSE", new FunctionSpec("REVERSE", 16, 1, 1));
				FunctionTable.D("RINT", "");
				FunctionTable.D("RLIKE", "");
				FunctionTable.D("ROLLUP", "");
				FunctionTable.D("ROUND", new FunctionSpec("ROUND", 8, 1, 2));
				FunctionTable.D("ROW_NUMBER", "");
				FunctionTable.D("RPAD", new FunctionSpec("RPAD", 16, 3, 3));
				FunctionTable.D("RTRIM", new FunctionSpec("RTRIM", 16, 1, 1));
				FunctionTable.D("SECOND", new FunctionSpec("SECOND", 11, 1, 1));
				FunctionTable.D("SENTENCES", new FunctionSpec("SENTENCES", 13, 3, 3));
				FunctionTable.D("SHA", new FunctionSpec("SHA", 16, 1, 1));
				FunctionTable.D("SHA1", new FunctionSpec("SHA1", 16, 1, 1));
				FunctionTable.D("SHA2", new FunctionSpec("SHA2", 16, 1, 2));
				FunctionTable.D("SHIFTLEFT", new FunctionSpec("SHIFTLEFT", 12, 2, 2));
				FunctionTable.D("SHIFTRIGHT", new FunctionSpec("SHIFTRIGHT", 12, 2, 2));
				FunctionTable.D("SHIFTRIGHTUNSIGNED", new FunctionSpec("SHIFTRIGHTUNSIGNED", 12, 2, 2));
				FunctionTable.D("SIGN", new FunctionSpec("SIGN", 8, 1, 1));
				FunctionTable.D("SIGNUM", "");
				FunctionTable.D("SIN", new FunctionSpec("SIN", 8, 1, 1));
				FunctionTable.D("SIZE", new FunctionSpec("SIZE", 11, 1, 1));
				FunctionTable.D("SKEWNESS", "");
				FunctionTable.D("SORT_ARRAY", new FunctionSpec("SORT_ARRAY", 13, 1, 1));
				FunctionTable.D("SOUNDEX", new FunctionSpec("SOUNDEX", 16, 1, 1));
				FunctionTable.D("SPACE", "");
				FunctionTable.D("SPARK_PARTITION_ID", "");
				FunctionTable.D("SPLIT", new FunctionSpec("SPLIT", 13, 2, 2));
				FunctionTable.D("SQRT", new FunctionSpec("SQRT", 8, 1, 1));
				FunctionTable.D("STACK", "");
				FunctionTable.D("STD", "");
				FunctionTable.D("STDDEV", new FunctionSpec("STDDEV", 8, 1, 1));
				FunctionTable.D("STDDEV_POP", new FunctionSpec("STDDEV_POP", 8, 1, 1));
				FunctionTable.D("STDDEV_SAMP", new FunctionSpec("STDDEV_SAMP", 8, 1, 1));
				FunctionTable.D("STRUCT", "");
				FunctionTable.D("SUBSTR", new FunctionSpec("SUBSTR", 16, 2, 3));
				FunctionTable.D("SUBSTRING", new FunctionSpec("SUBSTRING", 16, 2, 3));
				FunctionTable.D("SUBSTRING_INDEX", new FunctionSpec("SUBSTRING_INDEX", 16, 3, 3));
				FunctionTable.D("SUM", new FunctionSpec("SUM", 11, 1, 1));
				FunctionTable.D("TAN", new FunctionSpec("TAN", 8, 1, 1));
				FunctionTable.D("TO_DATE", new FunctionSpec("TO_DATE", 5, 1, 1));
				FunctionTable.D("TO_UNIX_TIMESTAMP", new FunctionSpec("TO_UNIX_TIMESTAMP", 12, 1, 2));
				FunctionTable.D("TO_UTC_TIMESTAMP", new FunctionSpec("TO_UTC_TIMESTAMP", 6, 1, 2));
				FunctionTable.D("TRANSLATE", new FunctionSpec("TRANSLATE", 16, 3, 3));
				FunctionTable.D("TRIM", new FunctionSpec("TRIM", 16, 1, 1));
				FunctionTable.D("TRUNC", new FunctionSpec("TRUNC", 16, 2, 2));
				FunctionTable.D("UCASE", new FunctionSpec("UCASE", 16, 1, 1));
				FunctionTable.D("UNBASE64", new FunctionSpec("UNBASE64", 1, 1, 1));
				FunctionTable.D("UNHEX", new FunctionSpec("UNHEX", 1, 1, 1));
				FunctionTable.D("UNIX_TIMESTAMP", new FunctionSpec("UNIX_TIMESTAMP", 12, 0, 2));
				FunctionTable.D("UPPER", new FunctionSpec("UPPER", 16, 1, 1));
				FunctionTable.D("VAR_POP", new FunctionSpec("VAR_POP", 8, 1, 1));
				FunctionTable.D("VAR_SAMP", new FunctionSpec("VAR_SAMP", 8, 1, 1));
				FunctionTable.D("VARIANCE", new FunctionSpec("VARIANCE", 8, 1, 1));
				FunctionTable.D("WEEKOFYEAR", new FunctionSpec("WEEKOFYEAR", 11, 1, 1));
				FunctionTable.D("WHEN", "");
				FunctionTable.D("WINDOW", "");
				FunctionTable.D("XPATH", new FunctionSpec("XPATH", 13, 2, 2));
				FunctionTable.D("XPATH_BOOLEAN", new FunctionSpec("XPATH_BOOLEAN", 3, 2, 2));
				FunctionTable.D("XPATH_DOUBLE", new FunctionSpec("XPATH_DOUBLE", 8, 2, 2));
				FunctionTable.D("XPATH_FLOAT", new FunctionSpec("XPATH_FLOAT", 15, 2, 2));
				FunctionTable.D("XPATH_INT", new FunctionSpec("XPATH_INT", 11, 2, 2));
				FunctionTable.D("XPATH_LONG", new FunctionSpec("XPATH_LONG", 12, 2, 2));
				FunctionTable.D("XPATH_NUMBER", new FunctionSpec("XPATH_NUMBER", 8, 2, 2));
				FunctionTable.D("XPATH_SHORT", new FunctionSpec("XPATH_SHORT", 10, 2, 2));
				FunctionTable.D("XPATH_STRING", new FunctionSpec("XPATH_STRING", 16, 2, 2));
				FunctionTable.D("YEAR", new FunctionSpec("YEAR", 11, 1, 1));
				FunctionTable.D("|", "");
				FunctionTable.D("~", "");
			}
		}
	}
	/// <summary>
	/// The rewriter registered with TranslatorRegistry in DialectSetup's static constructor. Its
	/// name ties it to the string stored under option key 53.
	/// </summary>
	internal sealed class MySqlNoOffsetPaging : QueryRewriter
	{
		/// <summary>
		/// Passes null to the base constructor. It then takes a QueryConfig from
		/// QueryConfig.cef.w(), calls H(false) on it and hands it to EE, so every instance starts
		/// with the same configuration.
		/// </summary>
		public MySqlNoOffsetPaging() : base(null)
		{
			QueryConfig config = QueryConfig.cef.w();
			config.H(false);
			EE(config);
		}
		public override string GetName()
		{
			// Must stay equal to the string stored under option key 53 in DialectSetup's static
			// constructor.
			string name = "MySQLNoOffset";
			return name;
		}
		/// <summary>
		/// Returns a fresh instance from the constructor rather than a memberwise copy, so the copy
		/// holds only what the constructor sets.
		/// </summary>
		public override QueryRewriter CreateCopy()
		{
			QueryRewriter copy = new MySqlNoOffsetPaging();
			return copy;
		}
	}
	/// <summary>
	/// Rewrites calls named CHARACTER_LENGTH into calls named CHAR_LENGTH, carrying the original
	/// node's parts across.
	/// </summary>
	internal sealed class CharLengthTranslator : FunctionTranslatorBase, IFunctionTranslator
	{
		public IExpression Translate(IExpressionNode node)
		{
			// A direct cast, so a node that is not a FunctionExpression throws
			// InvalidCastException.
			FunctionExpression function = (FunctionExpression)node;
			// Both branches keep function.V() as the last argument. Only when function.RY() is
			// true is function.Ne() passed as well; otherwise the two-argument FunctionExpression
			// constructor is used.
			if (function.RY())
			{
				IExpression result = new FunctionExpression("CHAR_LENGTH", function.Ne(), function.V());
				return result;
			}
			else
			{
				IExpression result = new FunctionExpression("CHAR_LENGTH", function.V());
				return result;
			}
		}
		public bool Matches(IExpressionNode node)
		{
			// The decision rests on FunctionTranslatorBase.A with the source name. A node that
			// matches CHARACTER_LENGTH leads Translate to build a FunctionExpression named
			// CHAR_LENGTH.
			bool matches = FunctionTranslatorBase.A("CHARACTER_LENGTH", node);
			return matches;
		}
	}
	/// <summary>
	/// Same shape as CharLengthTranslator: calls named CURDATE are rebuilt as CURRENT_DATE.
	/// </summary>
	internal sealed class CurrentDateTranslator : FunctionTranslatorBase, IFunctionTranslator
	{
		public IExpression Translate(IExpressionNode node)
		{
			// A node that is not a FunctionExpression throws InvalidCastException at this cast.
			FunctionExpression function = (FunctionExpression)node;
			// The RY() branch forwards Ne() in addition to V(). The other branch passes only V().
			if (function.RY())
			{
				IExpression result = new FunctionExpression("CURRENT_DATE", function.Ne(), function.V());
				return result;
			}
			else
			{
				IExpression result = new FunctionExpression("CURRENT_DATE", function.V());
				return result;
			}
		}
		public bool Matches(IExpressionNode node)
		{
			bool matches = FunctionTranslatorBase.A("CURDATE", node);
			return matches;
		}
	}
	/// <summary>
	/// Same shape again: calls named CURTIME are rebuilt as CURRENT_TIME.
	/// </summary>
	internal sealed class CurrentTimeTranslator : FunctionTranslatorBase, IFunctionTranslator
	{
		public IExpression Translate(IExpressionNode node)
		{
			// A node that is not a FunctionExpression throws InvalidCastException at this cast.
			FunctionExpression function = (FunctionExpression)node;
			// As in the other translators, only the RY() branch also forwards Ne().
			if (function.RY())
			{
				IExpression result = new FunctionExpression("CURRENT_TIME", function.Ne(), function.V());
				return result;
			}
			else
			{
				IExpression result = new FunctionExpression("CURRENT_TIME", function.V());
				return result;
			}
		}
		public bool Matches(IExpressionNode node)
		{
			bool matches = FunctionTranslatorBase.A("CURTIME", node);
			return matches;
		}
	}
	/// <summary>
	/// A plain holder of connection values. The constructor sets the defaults below. Fields it does
	/// not touch keep their CLR defaults: MaxRows, BatchSize, LoginTimeout and QueryTimeout start
	/// at 0, EnableLogging and UseNativeQuery at false, and the remaining strings at null.
	/// </summary>
	internal class ConnectionSettings
	{
		public ConnectionSettings()
		{
			Encoding = "BINARY";
			Host = "localhost";
			// Host defaults to localhost and Port to 10000, so an unchanged settings object points
			// at the local machine.
			this.Port = 10000;
			// User and Password start null; nothing in this constructor supplies credentials.
			User = null;
			Password = null;
			ServiceName = "cliservice";
			FetchSize = 0;
			this.Schema = null;
			Catalog = null;
			AuthMechanism = "PLAIN";
			this.UseSsl = false;
			UseCompression = false;
			this.IsReadOnly = false;
			// Suffix starts as an empty string, whereas Schema and Catalog start as null.
			Suffix = "";
			AutoReconnect = true;
			CacheResults = true;
		}
		public string Encoding;
		public string Host;
		public int Port;
		public string User;
		public string Password;
		public string ServiceName;
		public int FetchSize;
		public bool UseSsl;
		public bool IsReadOnly;
		public string Schema;
		public string Catalog;
		public string AuthMechanism;
		public int MaxRows;
		public int BatchSize;
		public bool UseNativeQuery;
		public string Suffix;
		/// <summary>
		/// Named Options but typed ConnectionLogger, and separate from DialectSetup.Options. The
		/// constructor leaves it null.
		/// </summary>
		public ConnectionLogger Options;
		public string Description;
		public string ProxyHost;
		public bool AutoReconnect;
		public bool CacheResults;
		public int LoginTimeout;
		public int QueryTimeout;
		public bool EnableLogging;
		public bool UseCompression;
		public string Tag;
		public string ApplicationName;
		public string Label;
		public string DriverVersion;
		public string Source;
		public string Target;
		public string Version;
		public string Note;
		public string Prefix;
		public string Alias;
	}
	/// <summary>
	/// Its Type is stored in DialectSetup's Options under key 50. It chooses a column's display
	/// type from a value stored on the column.
	/// </summary>
	internal class DisplayDataTypeMapper : TypeNameMapper
	{
		public override string GetDisplayType(ColumnDescriptor column)
		{
			// Reads column.pX("displayDataType"). Whenever KeywordValidator.gx returns true for
			// that value, the method returns null; otherwise it returns the value unchanged.
			string displayType = null; string value = column.pX ("displayDataType"); if (!KeywordValidator.gx (value)) { displayType = value; } string result = displayType; return result; }
	}
}
