/*
 * Sets up shared driver configuration in a static constructor. It fills the option set k and
 * builds the function table D. It passes each OjL entry of D to OVQ.j and publishes every key of D
 * as ExecuteFunctions. It then registers COQ with FOh and a series of expression rewriters in
 * FOP.W. The static constructor runs once per application domain, before any member of COU is
 * first used, so that setup happens once. The static method e separately assembles a layered
 * processing chain for each context it is given.
 */
using System;
using jcA;
using jcA.DqP;

namespace fi240Q {
	internal class COU
	{			

        public static FMP<string, System.Type> u = new FMP<string, System.Type> ();
        public static FMP<string, System.Type> t = null;
		/// <summary>
		/// Function table keyed by upper-case function name. A value is either an OjL descriptor or
		/// an empty string for a name listed without one; initSupportedFunctions fills it and the
		/// static constructor reads it.
		/// </summary>
		public static FMP<string, object> D = new FMP<string, object>();
		/// <summary>
		/// The field initializer creates this before the static constructor body runs, so the k.n
		/// calls below always have an instance to write to.
		/// </summary>
		public static FFA k = new FFA();

		/// <summary>
		/// Builds a new chain for one context. A YN handler wraps the context, and CON with OdC
		/// forms the innermost link. YL wraps that link, and OdW wraps YL using handler.e(). The
		/// result is returned inside OOs, so OOs is always the outermost object. The context must
		/// be an RK, otherwise the cast throws InvalidCastException.
		/// </summary>
		public static jL e(RI context, FFj mode) {
			YN handler = new YN((RK)context);
			CON connection = new CON(handler);
			jL chain = new OdC(handler, connection);
			YL layer = new YL(handler, chain);
			// chain is reassigned here, so OdC is now reachable only through layer, and OdW
			// becomes the outer link.
			chain = new OdW(handler.e(), layer);
			// FeY is added only when mode is the FFj.N instance itself, since the comparison is by
			// reference; a distinct but equal FFj object does not get the extra layer.
			if (object.ReferenceEquals(mode, FFj.N)) {
				chain = new FeY((RI)handler, chain);
			}
			return new OOs(handler, chain);
		}
		
		/// <summary>
		/// initSupportedFunctions has to run before the key loop, because the loop copies whatever
		/// D holds at that moment. If D were empty here, ExecuteFunctions would receive an empty
		/// array.
		/// </summary>
		static COU() {
			k.n(FFe.EnableConstantIdentifier, true);
			k.n(FFe.EnableAnonymousAlias, true);
			k.n(FFe.IdentifierQuote, "`");
			k.n(FFe.IdentifierSepChar, "`");
			k.n(FFe.EnableCaseSensitiveObjectName, true);
			k.n(FFe.CatalogInTableName, true);
			k.n(FFe.AliasWithoutAs, "database");
			k.n(FFe.ExtensionType, "Customized");
			k.n(FFe.UniqueTableNameInQuery, true);
			k.n(FFe.FuncEscapePattern, "General");
			// The expansion steps are stored as a single array, in the order written here.
			k.n(FFe.TableExpansionPreference, new string[]{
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
				"AppendNestedQueryTableName",
				"NestedJoin",
				"PredictTrue",
				"EquiInnerJoin",
				"OperationExpression",
				"FunctionSubstitute",
				"ReplaceAliasInGroupBy",		
				"AnonymousAlias"
            });

			// These two options hold types rather than instances; COs is the error extractor that
			// reads displayDataType from an error.
			k.n(FFe.SkipOptResolver, typeof(COZ));
			k.n(FFe.ErrorExtractor, typeof(COs));
            k.n(FFe.ParsableCatalog, new string[]{
				"Server","Database"				
            });
			

			k.n(FFe.Catalog, false);

            k.n(FFe.TableType, false);
            k.n(FFe.Schema, false);
            k.n(FFe.RowCount, false);
			k.n(FFe.SupportsDynamicParameter, false);
			k.n(FFe.SupportsTransaction, false);

			k.n(FFe.EnableStoreProcedure, true);
			k.n(FFe.PreBuildBatchParameters, new string[]{"PreBuildBatchParameters"});
			
			k.n(FFe.OemoidCaseSensitive, true);
 			k.n(FFe.FetchSchemaWOCat, true);
			k.n(FFe.AutoSelectIfSPNotExec, false);
			k.n(FFe.IntervalPattern, "yyyy-MM-dd HH:mm:ss.fffffffff");
			k.n(FFe.DatePattern, "yyyy-MM-dd");
            
            initSupportedFunctions();

            // keys is sized from D.e() and gets one slot per key the iterator yields, so the
            // iteration must not yield more than D.e() keys or the write to keys[i] throws
            // IndexOutOfRangeException.
            string[] keys = new string[D.e()];
			htx keyIterator = D.u();
			int i = 0;
			while (keyIterator.HE()) {
				string key = (string)keyIterator.Hd();
	            keys[i] = key;
                // Only OjL descriptors reach OVQ.j; names mapped to an empty string, such as AND
                // or CASE, are skipped here but still land in keys.
                if (D.u(key) is OjL) {
                    OVQ.j((OjL)D.u(key));
                }
                ++i;
            }

            // ExecuteFunctions receives every name in D, with or without a descriptor, in the
            // order the iterator yields them.
            k.n(FFe.ExecuteFunctions, keys);
            k.n(FFe.SubExecuteFunction, "UnregisteredFunction");
			// This value is the same string that COQ.ba returns, and COQ is registered with FOh
			// just below.
			k.n(FFe.PseudoColumn, "MySQLNoOffset");

			// COQ goes to FOh.r, and the rewriters are appended to the shared list FOP.W. The
			// static constructor runs once, so each is added only once from here. COR, COM and COA
			// turn CHARACTER_LENGTH, CURDATE and CURTIME calls into CHAR_LENGTH, CURRENT_DATE and
			// CURRENT_TIME.
			FOh.r(new COQ());
			FOP.W.Add(new COR());
			FOP.W.Add(new COM());
			FOP.W.Add(new COA());
			FOP.W.Add(new FOR());
			FOP.W.Add(new FOM());
			FOP.W.Add(new FOA());
			FOP.W.Add(new COj());
			FOP.W.Add(new COV());
			FOP.W.Add(new COP());
			FOP.W.Add(new COW());
		}

		/// <summary>
		/// Fills D with one entry per function name. The guard returns at once when D.e() is above
		/// zero, so a second call adds nothing and D is filled at most once. Each OjL repeats its
		/// key as its first argument, and the numeric arguments are passed through as written.
		/// </summary>
		private static void initSupportedFunctions() {
            if(D.e() > 0)
                return;
			D.T("ABS", new OjL("ABS", 8, 1, 1));
			D.T("ACOS", new OjL("ACOS", 8, 1, 1));
			D.T("ADD_MONTHS", new OjL("ADD_MONTHS", 16, 2, 2));
			// An empty-string value marks a name that is listed without an OjL descriptor.
			D.T("AND", "");
			D.T("APPROX_COUNT_DISTINCT", "");
			D.T("ARRAY", "");
			D.T("ARRAY_CONTAINS", new OjL("ARRAY_CONTAINS", 3, 1, 2));
			D.T("ASCII", new OjL("ASCII", 11, 1, 1));
			D.T("ASIN", new OjL("ASIN", 8, 1, 1));
			D.T("ASSERT_TRUE", new OjL("ASSERT_TRUE", -99, 1, 1));
			D.T("ATAN", new OjL("ATAN", 8, 1, 1));
			D.T("AVG", new OjL("AVG", 13, 1, 1));
			D.T("BASE64", new OjL("BASE64", 16, 1, 1));
			D.T("BIN", new OjL("BIN", 16, 1, 1));
			D.T("BROUND", new OjL("BROUND", 8, 1, 2));
			D.T("CASE", "");
			D.T("CAST", new OjL("CAST", 13, 2, 4));
			D.T("CBRT", new OjL("CBRT", 8, 1, 1));
			D.T("CEIL", new OjL("CEIL", 12, 1, 1));
			D.T("CEILING", new OjL("CEILING", 12, 1, 1));
			D.T("COALESCE", new OjL("COALESCE", 13, 2, 20));
			D.T("COLLECT_LIST", "");
			D.T("COLLECT_SET", "");
			D.T("CONCAT", new OjL("CONCAT", 16, 2, 20));
			D.T("CONCAT_WS", new OjL("CONCAT_WS", 16, 2, 20));
			D.T("CONV", new OjL("CONV", 16, 3, 3));
			D.T("CORR", new OjL("CORR", 8, 2, 2));
			D.T("COS", new OjL("COS", 8, 1, 1));
			D.T("COSH", "");
			D.T("COUNT", new OjL("COUNT", 11, 1, 1));
			D.T("COUNT_DISTINCT", "");
			D.T("COVAR_POP", new OjL("COVAR_POP", 8, 2, 2));
			D.T("COVAR_SAMP", new OjL("COVAR_SAMP", 8, 2, 2));
			D.T("CRC32", new OjL("CRC32", 12, 1, 1));
			D.T("CUBE", "");
			D.T("CUME_DIST", "");
			D.T("CURRENT_DATABASE", "");
			D.T("CURRENT_USER", new OjL("CURRENT_USER", 16, 0, 0));
			// CURRENT_DATE is also the name COM gives to rewritten CURDATE calls.
			D.T("CURRENT_DATE", new OjL("CURRENT_DATE", 5, 0, 0));
			D.T("CURRENT_TIMESTAMP", new OjL("CURRENT_TIMESTAMP", 5, 0, 0));
			D.T("DATE_ADD", new OjL("DATE_ADD", 16, 2, 3));
			D.T("DATE_FORMAT", new OjL("DATE_FORMAT", 16, 2, 2));
			D.T("DATE_PART", new OjL("DATE_PART", 12, 2, 2));
			D.T("DATE_SUB", new OjL("DATE_SUB", 5, 2, 2));
			D.T("DATEDIFF", new OjL("DATEDIFF", 11, 2, 2));
			D.T("DAY", new OjL("DAY", 11, 1, 1));
			D.T("DAYOFMONTH", new OjL("DAYOFMONTH", 11, 1, 1));
			D.T("DECODE", new OjL("DECODE", 16, 2, 2));
			D.T("DEGREES", new OjL("DEGREES", 8, 1, 1));
			D.T("DENSE_RANK", "");
			D.T("DISTINCT", new OjL("DISTINCT", -99, 1, 1));
			D.T("E", new OjL("E", 8, 0, 0));
			D.T("ELT", new OjL("ELT", 16, 2, 20));
			D.T("ENCODE", new OjL("ENCODE", 1, 2, 2));
			D.T("EXP", new OjL("EXP", 8, 1, 1));
			D.T("EXPR", new OjL("EXPR", 13, 3, 3));
			D.T("EXPLODE", "");
			D.T("EXPM1", "");
			D.T("FACTORIAL", new OjL("FACTORIAL", 12, 1, 1));
			D.T("FIND_IN_SET", new OjL("FIND_IN_SET", 11, 2, 2));
			D.T("FIRST", "");
			D.T("FIRST_VALUE", "");
			D.T("FLOOR", new OjL("FLOOR", 12, 1, 1));
			D.T("FORMAT_NUMBER", new OjL("FORMAT_NUMBER", 16, 2, 2));
			D.T("FROM_UNIXTIME", new OjL("FROM_UNIXTIME", 16, 1, 2));
			D.T("FROM_UTC_TIMESTAMP", new OjL("FROM_UTC_TIMESTAMP", 16, 1, 2));
			D.T("GET_JSON_OBJECT", new OjL("GET_JSON_OBJECT", 16, 2, 2));
			D.T("GREATEST", "");
			D.T("GROUPING", "");
			D.T("GROUPING_ID", "");
			D.T("HASH", "");
			D.T("HEX", new OjL("HEX", 16, 1, 1));
			D.T("HOUR", new OjL("HOUR", 11, 1, 1));
			D.T("HYPOT", "");
			D.T("IF", "");
			D.T("IFNULL", "");
			D.T("IN", "");
			D.T("INITCAP", new OjL("INITCAP", 16, 1, 1));
			D.T("INLINE", "");
			D.T("INPUT_FILE_NAME", "");
			D.T("INSTR", new OjL("INSTR", 11, 2, 2));
			D.T("ISNAN", "");
			D.T("ISNOTNULL", new OjL("ISNOTNULL", 3, 1, 1));
			D.T("ISNULL", new OjL("ISNULL", 3, 1, 1));
			D.T("JAVA_METHOD", "");
			D.T("JSON_TUPLE", "");
			D.T("KURTOSIS", "");
			D.T("LAG", "");
			D.T("LAST", "");
			D.T("LAST_DAY", new OjL("LAST_DAY", 16, 1, 1));
			D.T("LAST_VALUE", "");
			D.T("LCASE", new OjL("LCASE", 16, 1, 1));
			D.T("LEAD", "");
			D.T("LEAST", "");
			// CHARACTER_LENGTH calls are renamed to CHAR_LENGTH by COR; neither of those two names
			// is a key in this table.
			D.T("LENGTH", new OjL("LENGTH", 11, 1, 1));
			D.T("LEVENSHTEIN", new OjL("LEVENSHTEIN", 11, 2, 2));
			D.T("LIKE", "");
			D.T("LN", new OjL("LN", 8, 1, 1));
			D.T("LOCATE", new OjL("LOCATE", 11, 2, 3));
			D.T("LOG", new OjL("LOG", 8, 2, 2));
			D.T("LOG10", new OjL("LOG10", 8, 1, 1));
			D.T("LOG1P", "");
			D.T("LOG2", new OjL("LOG2", 8, 1, 1));
			D.T("LOWER", new OjL("LOWER", 16, 1, 1));
			D.T("LPAD", new OjL("LPAD", 16, 3, 3));
			D.T("LTRIM", new OjL("LTRIM", 16, 1, 1));
			D.T("MAP", "");
			D.T("MAP_KEYS", new OjL("MAP_KEYS", 13, 1, 1));
			D.T("MAP_VALUES", new OjL("MAP_VALUES", 13, 1, 1));
			D.T("MAX", new OjL("MAX", 13, 1, 1));
			D.T("MD5", new OjL("MD5", 16, 1, 1));
			D.T("MEAN", "");
			D.T("MIN", new OjL("MIN", 13, 1, 1));
			D.T("MINUTE", new OjL("MINUTE", 11, 1, 1));
			D.T("MONOTONICALLY_INCREASING_ID", "");
			D.T("MONTH", new OjL("MONTH", 11, 1, 1));
			D.T("MONTHS_BETWEEN", new OjL("MONTHS_BETWEEN", 8, 2, 2));
			D.T("NAMED_STRUCT", "");
			D.T("NANVL", "");
			D.T("NEGATIVE", new OjL("NEGATIVE", 8, 1, 1));
			D.T("NEXT_DAY", new OjL("NEXT_DAY", 16, 2, 2));
			D.T("NOT", "");
			D.T("NTILE", new OjL("NTILE", 11, 1, 1));
			D.T("NULLIF", new OjL("NULLIF", 13, 2, 2));
			D.T("NVL", new OjL("NVL", 13, 2, 2));
			D.T("OR", "");
			D.T("PARSE_URL", new OjL("PARSE_URL", 16, 2, 3));
			D.T("PERCENT_RANK", "");
			D.T("PI", new OjL("PI", 8, 0, 0));
			D.T("PMOD", new OjL("PMOD", 8, 2, 2));
			D.T("POSEXPLODE", "");
			D.T("POSITIVE", new OjL("POSITIVE", 8, 1, 1));
			D.T("POW", new OjL("POW", 8, 2, 2));
			D.T("POWER", new OjL("POWER", 8, 2, 2));
			D.T("PRINTF", new OjL("PRINTF", 16, 2, 20));
			D.T("QUARTER", "");
			D.T("RADIANS", new OjL("RADIANS", 8, 1, 1));
			D.T("RAND", new OjL("RAND", 8, 0, 1));
			D.T("RANDN", "");
			D.T("RANK", "");
			D.T("REFLECT", "");
			D.T("REGEXP_EXTRACT", new OjL("REGEXP_EXTRACT", 16, 3, 3));
			D.T("REGEXP_REPLACE", new OjL("REGEXP_REPLACE", 16, 3, 3));
			D.T("REPEAT", new OjL("REPEAT", 16, 2, 2));
			D.T("REPLACE", new OjL("REPLACE", 16, 3, 3));
			D.T("REVERSE", new OjL("REVERSE", 16, 1, 1));
			D.T("RINT", "");
			D.T("RLIKE", "");
			D.T("ROLLUP", "");
			D.T("ROUND", new OjL("ROUND", 8, 1, 2));
			D.T("ROW_NUMBER", "");
			D.T("RPAD", new OjL("RPAD", 16, 3, 3));
			D.T("RTRIM", new OjL("RTRIM", 16, 1, 1));
			D.T("SECOND", new OjL("SECOND", 11, 1, 1));
			D.T("SENTENCES", new OjL("SENTENCES", 13, 3, 3));
			D.T("SHA", new OjL("SHA", 16, 1, 1));
			D.T("SHA1", new OjL("SHA1", 16, 1, 1));
			D.T("SHA2", new OjL("SHA2", 16, 1, 2));
			D.T("SHIFTLEFT", new OjL("SHIFTLEFT", 12, 2, 2));
			D.T("SHIFTRIGHT", new OjL("SHIFTRIGHT", 12, 2, 2));
			D.T("SHIFTRIGHTUNSIGNED", new OjL("SHIFTRIGHTUNSIGNED", 12, 2, 2));
			D.T("SIGN", new OjL("SIGN", 8, 1, 1));
			D.T("SIGNUM", "");
			D.T("SIN", new OjL("SIN", 8, 1, 1));
			D.T("SIZE", new OjL("SIZE", 11, 1, 1));
			D.T("SKEWNESS", "");
			D.T("SORT_ARRAY", new OjL("SORT_ARRAY", 13, 1, 1));
			D.T("SOUNDEX", new OjL("SOUNDEX", 16, 1, 1));
			D.T("SPACE", "");
			D.T("SPARK_PARTITION_ID", "");
			D.T("SPLIT", new OjL("SPLIT", 13, 2, 2));
			D.T("SQRT", new OjL("SQRT", 8, 1, 1));
			D.T("STACK", "");
			D.T("STD", "");
			D.T("STDDEV", new OjL("STDDEV", 8, 1, 1));
			D.T("STDDEV_POP", new OjL("STDDEV_POP", 8, 1, 1));
			D.T("STDDEV_SAMP", new OjL("STDDEV_SAMP", 8, 1, 1));
			D.T("STRUCT", "");
			D.T("SUBSTR", new OjL("SUBSTR", 16, 2, 3));
			D.T("SUBSTRING", new OjL("SUBSTRING", 16, 2, 3));
			D.T("SUBSTRING_INDEX", new OjL("SUBSTRING_INDEX", 16, 3, 3));
			D.T("SUM", new OjL("SUM", 11, 1, 1));
			D.T("TAN", new OjL("TAN", 8, 1, 1));
			D.T("TO_DATE", new OjL("TO_DATE", 5, 1, 1));
			D.T("TO_UNIX_TIMESTAMP", new OjL("TO_UNIX_TIMESTAMP", 12, 1, 2));
			D.T("TO_UTC_TIMESTAMP", new OjL("TO_UTC_TIMESTAMP", 6, 1, 2));
			D.T("TRANSLATE", new OjL("TRANSLATE", 16, 3, 3));
			D.T("TRIM", new OjL("TRIM", 16, 1, 1));
			D.T("TRUNC", new OjL("TRUNC", 16, 2, 2));
			D.T("UCASE", new OjL("UCASE", 16, 1, 1));
			D.T("UNBASE64", new OjL("UNBASE64", 1, 1, 1));
			D.T("UNHEX", new OjL("UNHEX", 1, 1, 1));
			D.T("UNIX_TIMESTAMP", new OjL("UNIX_TIMESTAMP", 12, 0, 2));
			D.T("UPPER", new OjL("UPPER", 16, 1, 1));
			D.T("VAR_POP", new OjL("VAR_POP", 8, 1, 1));
			D.T("VAR_SAMP", new OjL("VAR_SAMP", 8, 1, 1));
			D.T("VARIANCE", new OjL("VARIANCE", 8, 1, 1));
			D.T("WEEKOFYEAR", new OjL("WEEKOFYEAR", 11, 1, 1));
			D.T("WHEN", "");
			D.T("WINDOW", "");
			D.T("XPATH", new OjL("XPATH", 13, 2, 2));
			D.T("XPATH_BOOLEAN", new OjL("XPATH_BOOLEAN", 3, 2, 2));
			D.T("XPATH_DOUBLE", new OjL("XPATH_DOUBLE", 8, 2, 2));
			D.T("XPATH_FLOAT", new OjL("XPATH_FLOAT", 15, 2, 2));
			D.T("XPATH_INT", new OjL("XPATH_INT", 11, 2, 2));
			D.T("XPATH_LONG", new OjL("XPATH_LONG", 12, 2, 2));
			D.T("XPATH_NUMBER", new OjL("XPATH_NUMBER", 8, 2, 2));
			D.T("XPATH_SHORT", new OjL("XPATH_SHORT", 10, 2, 2));
			D.T("XPATH_STRING", new OjL("XPATH_STRING", 16, 2, 2));
			D.T("YEAR", new OjL("YEAR", 11, 1, 1));
			// The table ends with two single-character symbol keys, also listed without
			// descriptors.
			D.T("|", "");
			D.T("~", "");
		}
	}
}
