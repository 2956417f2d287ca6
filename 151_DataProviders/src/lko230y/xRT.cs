/*
 * Holds the static provider configuration for this dialect and builds the layered command pipeline
 * for a connection. The static constructor runs once, before X or any field is used. It writes
 * feature flags and SQL rewrite settings into ewr and maps three uppercase procedure names to
 * types in J. It then fills the function table e, hands each DD entry to FJU.I, publishes every
 * key of e as the supported scalar function list, and adds nine objects to FkG.h. X wraps a chain
 * of En layers around one shared lQ context, inserting an FGR layer only for the AzureAD auth
 * scheme.
 */
using System;



namespace lko230y {
  internal class xRT {
    /// <summary>
    /// Keyed by the dot-qualified uppercase names registered in the static constructor; each value
    /// is a Type, not an instance.
    /// </summary>
    public static BUh<string, Type> J = new BUh<string, Type>();
    
    public static BUh<string, Type> K = null;
    
    /// <summary>
    /// Name-to-entry table filled by RegisterFunctions; each value is either a DD descriptor or an
    /// empty string, and only the DD values reach FJU.I.
    /// </summary>
    public static BUh<string, object> e = new BUh<string, object>();
    
    /// <summary>
    /// Option store configured once by the static constructor; each ewr.R call pairs an FZh key
    /// with a bool, string, string array or Type.
    /// </summary>
    public static FZU ewr = new FZU();

    /// <summary>
    /// Any exception thrown here surfaces as a TypeInitializationException, and the type then stays
    /// unusable for the rest of the application domain.
    /// </summary>
    static xRT()
    {
      ewr.R(FZh.ArrayParameters, true);
      ewr.R(FZh.MixedParameters, true);
      ewr.R(FZh.PositionalParameters, true);
      ewr.R(FZh.PRecision, "`");
      ewr.R(FZh.PScale, "`");
      ewr.R(FZh.SupportStoreAndForward, true);
      ewr.R(FZh.ClobIsPiece, true);
      ewr.R(FZh.SupportPseudoQualifiedColumn, "database");
      ewr.R(FZh.RequireInlineLobs, true);
      ewr.R(FZh.JsonSerializationPattern, "Customized");
      ewr.R(FZh.TableNameInBrace, true);
      ewr.R(FZh.YearFunctionName, "General");
      // The rewrite style names are stored as a single array, in the order written here.
      ewr.R(FZh.SQLREWRITESTYLE_TYPE, new String[] 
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
        "AppendNestedQueryTableName",
        "NestedJoin",
        "PredictTrue",
        "EquiInnerJoin",
        "FunctionSubstitute",
        "ReplaceAliasInGroupBy",
        "AnonymousAlias"
      });
      // Types rather than instances are registered for the iterator and metadata monitor classes.
      ewr.R(FZh.SpecializedIteratorClass, typeof(xFa));
      ewr.R(FZh.CacheMetadataMonitorClass, typeof(Jmn));
      ewr.R(FZh.ConnectionProperties, new String[]{
        "Server",
        "Database"});
      ewr.R(FZh.AllowRedundantPrefetch, false);
      ewr.R(FZh.AllowAddParameterAsString, false);
      ewr.R(FZh.ComplexParameterBindIfArray, false);
      ewr.R(FZh.ResolveComplexParameters, false);
      ewr.R(FZh.InEnumerateResultSet, false);
      ewr.R(FZh.YieldParameterNameConflictAsWarning, false);
      ewr.R(FZh.SupportOutParameters, true);
      ewr.R(FZh.PostExecuteBatchFunctions, new String[]{
        "PreBuildBatchParameters"});
      ewr.R(FZh.SchemaOptimized, true);
      ewr.R(FZh.AliasQuoteString, "*");

      // Three procedure names are mapped in J to the Type objects xFw, xFU and xFm.
      J.S("MELMETRO.DATABRICKSADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(xFw));
      J.S("MELMETRO.DATABRICKSADOOPS.GETOAUTHACCESSTOKEN", typeof(xFU));
      J.S("MELMETRO.DATABRICKSADOOPS.REFRESHOAUTHACCESSTOKEN", typeof(xFm));

      // Must run before the array below is sized from e.t(); otherwise the supported-function list
      // would be built from an empty table.
      RegisterFunctions();
      // The length is the entry count read once, and index advances once per key, so each slot
      // receives one key of e in the iterator's order.
      string[] names = new string[e.t()];
      JBV iterator = e.q();
      int index = 0;
      while (iterator.HL())
      {
        string key = (string)iterator.HT();
        names[index] = key;
        // Entries mapped to an empty string still land in names but are not DD, so FJU.I sees only
        // descriptor entries; e.g. ABS goes to both, AND only to names.
        if (e.h(key) is DD)
        {
          FJU.I((DD)e.h(key));
        }
        index++;
      }

      // Every key of e, including operator entries such as AND, OR, | and ~, is published as a
      // supported scalar function.
      ewr.R(FZh.SupportedScalarFunctions, names);
      
      ewr.R(FZh.AggregateQueryTransformer, "UnregisteredFunction");
      ewr.R(FZh.MetadataSchemaMap, new xRU());
      ewr.R(FZh.UserDefinedFunction, true);

      // These objects are appended to the shared FkG.h list; because a static constructor runs
      // once per application domain, each is added once.
      FkG.h.Add(new xRw());
      FkG.h.Add(new xRc());
      FkG.h.Add(new xRQ());
      FkG.h.Add(new xRV());
      FkG.h.Add(new xRD());
      FkG.h.Add(new xRi());
      FkG.h.Add(new xRk());
      FkG.h.Add(new xRm());
      FkG.h.Add(new xRl());
    }

    /// <summary>
    /// Builds the pipeline inside out. FGc wraps xFn and is innermost, lD wraps FGc, and the auth
    /// step adds FGZ, with FGR beneath it for AzureAD. Bwk and then FJx follow, and FJx is the
    /// layer returned. Every layer shares one lQ built from conn.
    /// </summary>
    public static En X(wJ conn, FZE options)
    {
      lQ context = new lQ(conn);
      xFn oauth = new xFn(context);
      En core = new FGc(context, oauth);
      lD logged = new lD(context, core);

      // The AuthScheme property is compared with "AzureAD" through aE.Fh; any value that does not
      // match takes the else branch, where FGZ wraps lD directly.
      string authScheme = conn.OM("AuthScheme");
      En authLayer = null;
      if (aE.Fh(authScheme, "AzureAD"))
      {
        // FGR sits between lD and FGZ, and F(2) is applied to it before FGZ wraps it.
        FGR azureLayer = new FGR(context.R(), logged);
        azureLayer.F(2);
        authLayer = new FGZ(context.R(), azureLayer);
      }
      else
      {
        authLayer = new FGZ(context.R(), logged);
      }

      En batchLayer = new Bwk(context, authLayer);
      En outerLayer = new FJx(context, batchLayer);

      return outerLayer;
    }
    /// <summary>
    /// The early return makes any later call a no-op once e has entries, so names are not
    /// registered twice.
    /// </summary>
    private static void RegisterFunctions() {
      if (e.t() > 0) {
        return;
      }
      // Each DD entry repeats the function name and passes three integers straight to the DD
      // constructor, while entries given an empty string carry no descriptor.
      e.S("ABS", new DD("ABS", 8, 1, 1));
      e.S("ACOS", new DD("ACOS", 8, 1, 1));
      e.S("ADD_MONTHS", new DD("ADD_MONTHS", 16, 2, 2));
      e.S("AND", "");
      e.S("APPROX_COUNT_DISTINCT", "");
      e.S("ARRAY", "");
      e.S("ARRAY_CONTAINS", new DD("ARRAY_CONTAINS", 3, 1, 2));
      e.S("ASCII", new DD("ASCII", 11, 1, 1));
      e.S("ASIN", new DD("ASIN", 8, 1, 1));
      e.S("ASSERT_TRUE", new DD("ASSERT_TRUE", -99, 1, 1));
      e.S("ATAN", new DD("ATAN", 8, 1, 1));
      e.S("ATAN2", new DD("ATAN2", 8, 2, 2));
      e.S("AVG", new DD("AVG", 13, 1, 1));
      e.S("BASE64", new DD("BASE64", 16, 1, 1));
      e.S("BIN", new DD("BIN", 16, 1, 1));
      e.S("BROUND", new DD("BROUND", 8, 1, 2));
      e.S("CASE", "");
      e.S("CBRT", new DD("CBRT", 8, 1, 1));
      e.S("CEIL", new DD("CEIL", 12, 1, 1));
      e.S("CEILING", new DD("CEILING", 12, 1, 1));
      e.S("COALESCE", new DD("COALESCE", 13, 2, 20));
      e.S("COLLECT_LIST", "");
      e.S("COLLECT_SET", "");
      e.S("CONCAT", new DD("CONCAT", 16, 2, 20));
      e.S("CONCAT_WS", new DD("CONCAT_WS", 16, 2, 20));
      e.S("CONV", new DD("CONV", 16, 3, 3));
      e.S("CORR", new DD("CORR", 8, 2, 2));
      e.S("COS", new DD("COS", 8, 1, 1));
      e.S("COSH", "");
      e.S("COUNT", new DD("COUNT", 11, 1, 1));
      e.S("COUNT_DISTINCT", "");
      e.S("COVAR_POP", new DD("COVAR_POP", 8, 2, 2));
      e.S("COVAR_SAMP", new DD("COVAR_SAMP", 8, 2, 2));
      e.S("CRC32", new DD("CRC32", 12, 1, 1));
      e.S("CUBE", "");
      e.S("CUME_DIST", "");
      e.S("CURRENT_DATABASE", "");
      e.S("CURRENT_USER", new DD("CURRENT_USER", 16, 0, 0));
      e.S("CURRENT_DATE", new DD("CURRENT_DATE", 5, 0, 0));
      e.S("CURRENT_TIMESTAMP", new DD("CURRENT_TIMESTAMP", 5, 0, 0));
      e.S("DATE_ADD", new DD("DATE_ADD", 5, 2, 2));
      e.S("DATE_FORMAT", new DD("DATE_FORMAT", 16, 2, 2));
      e.S("DATE_SUB", new DD("DATE_SUB", 5, 2, 2));
      e.S("DATEDIFF", new DD("DATEDIFF", 11, 2, 2));
      e.S("DAY", new DD("DAY", 11, 1, 1));
      e.S("DAYOFMONTH", new DD("DAYOFMONTH", 11, 1, 1));
      e.S("DAYOFYEAR", new DD("DAYOFYEAR", 11, 1, 1));
      e.S("DECODE", new DD("DECODE", 16, 2, 2));
      e.S("DEGREES", new DD("DEGREES", 8, 1, 1));
      e.S("DENSE_RANK", "");
      e.S("DISTINCT", new DD("DISTINCT", -99, 1, 1));
      e.S("E", new DD("E", 8, 0, 0));
      e.S("ELT", new DD("ELT", 16, 2, 20));
      e.S("ENCODE", new DD("ENCODE", 1, 2, 2));
      e.S("EXP", new DD("EXP", 8, 1, 1));
      e.S("EXPLODE", "");
      e.S("EXPM1", "");
      e.S("EXTRACT", new DD("EXTRACT", 11, 1, 2));
      e.S("FACTORIAL", new DD("FACTORIAL", 12, 1, 1));
      e.S("FIND_IN_SET", new DD("FIND_IN_SET", 11, 2, 2));
      e.S("FIRST", "");
      e.S("FIRST_VALUE", "");
      e.S("FLOOR", new DD("FLOOR", 12, 1, 1));
      e.S("FORMAT_NUMBER", new DD("FORMAT_NUMBER", 16, 2, 2));
      e.S("FORMAT_STRING", new DD("FORMAT_STRING", 16, 0, 4));
      e.S("FROM_UNIXTIME", new DD("FROM_UNIXTIME", 16, 1, 2));
      e.S("FROM_UTC_TIMESTAMP", new DD("FROM_UTC_TIMESTAMP", 16, 1, 2));
      e.S("GET_JSON_OBJECT", new DD("GET_JSON_OBJECT", 16, 2, 2));
      e.S("GREATEST", "");
      e.S("GROUPING", "");
      e.S("GROUPING_ID", "");
      e.S("HASH", "");
      e.S("HEX", new DD("HEX", 16, 1, 1));
      e.S("HOUR", new DD("HOUR", 11, 1, 1));
      e.S("HYPOT", "");
      e.S("IF", "");
      e.S("IFNULL", "");
      e.S("IN", "");
      e.S("INITCAP", new DD("INITCAP", 16, 1, 1));
      e.S("INLINE", "");
      e.S("INPUT_FILE_NAME", "");
      e.S("INSTR", new DD("INSTR", 11, 2, 2));
      e.S("ISNAN", "");
      e.S("ISNOTNULL", new DD("ISNOTNULL", 3, 1, 1));
      e.S("ISNULL", new DD("ISNULL", 3, 1, 1));
      e.S("JAVA_METHOD", "");
      e.S("JSON_TUPLE", "");
      e.S("KURTOSIS", "");
      e.S("LAG", "");
      e.S("LAST", "");
      e.S("LAST_DAY", new DD("LAST_DAY", 16, 1, 1));
      e.S("LAST_VALUE", "");
      e.S("LCASE", new DD("LCASE", 16, 1, 1));
      e.S("LEAD", "");
      e.S("LEAST", "");
      e.S("LENGTH", new DD("LENGTH", 11, 1, 1));
      e.S("LEVENSHTEIN", new DD("LEVENSHTEIN", 11, 2, 2));
      e.S("LIKE", "");
      e.S("LN", new DD("LN", 8, 1, 1));
      e.S("LOCATE", new DD("LOCATE", 11, 2, 3));
      e.S("LOG", new DD("LOG", 8, 2, 2));
      e.S("LOG10", new DD("LOG10", 8, 1, 1));
      e.S("LOG1P", "");
      e.S("LOG2", new DD("LOG2", 8, 1, 1));
      e.S("LOWER", new DD("LOWER", 16, 1, 1));
      e.S("LPAD", new DD("LPAD", 16, 3, 3));
      e.S("LTRIM", new DD("LTRIM", 16, 1, 1));
      e.S("MAP", "");
      e.S("MAP_KEYS", new DD("MAP_KEYS", 13, 1, 1));
      e.S("MAP_VALUES", new DD("MAP_VALUES", 13, 1, 1));
      e.S("MAX", new DD("MAX", 13, 1, 1));
      e.S("MD5", new DD("MD5", 16, 1, 1));
      e.S("MEAN", "");
      e.S("MIN", new DD("MIN", 13, 1, 1));
      e.S("MINUTE", new DD("MINUTE", 11, 1, 1));
      e.S("MONOTONICALLY_INCREASING_ID", "");
      e.S("MONTH", new DD("MONTH", 11, 1, 1));
      e.S("MONTHS_BETWEEN", new DD("MONTHS_BETWEEN", 8, 2, 2));
      e.S("NAMED_STRUCT", "");
      e.S("NANVL", "");
      e.S("NEGATIVE", new DD("NEGATIVE", 8, 1, 1));
      e.S("NEXT_DAY", new DD("NEXT_DAY", 16, 2, 2));
      e.S("NOT", "");
      e.S("NOW", new DD("NOW", 6, 0, 0));
      e.S("NTILE", new DD("NTILE", 11, 1, 1));
      e.S("NULLIF", new DD("NULLIF", 13, 2, 2));
      e.S("NVL", new DD("NVL", 13, 2, 2));
      e.S("NVL2", new DD("NVL2", 13, 2, 2));
      e.S("OR", "");
      e.S("PARSE_URL", new DD("PARSE_URL", 16, 2, 3));
      e.S("PERCENT_RANK", "");
      e.S("PI", new DD("PI", 8, 0, 0));
      e.S("PMOD", new DD("PMOD", 8, 2, 2));
      e.S("POSEXPLODE", "");
      e.S("POSITIVE", new DD("POSITIVE", 8, 1, 1));
      e.S("POW", new DD("POW", 8, 2, 2));
      e.S("POWER", new DD("POWER", 8, 2, 2));
      e.S("PRINTF", new DD("PRINTF", 16, 2, 20));
      e.S("QUARTER", "");
      e.S("RADIANS", new DD("RADIANS", 8, 1, 1));
      e.S("RAND", new DD("RAND", 8, 0, 1));
      e.S("RANDN", "");
      e.S("RANK", "");
      e.S("REFLECT", "");
      e.S("REGEXP_EXTRACT", new DD("REGEXP_EXTRACT", 16, 3, 3));
      e.S("REGEXP_REPLACE", new DD("REGEXP_REPLACE", 16, 3, 3));
      e.S("REPEAT", new DD("REPEAT", 16, 2, 2));
      e.S("REPLACE", new DD("REPLACE", 16, 3, 3));
      e.S("REVERSE", new DD("REVERSE", 16, 1, 1));
      e.S("RINT", "");
      e.S("RLIKE", "");
      e.S("ROLLUP", "");
      e.S("ROUND", new DD("ROUND", 8, 1, 2));
      e.S("ROW_NUMBER", "");
      e.S("RPAD", new DD("RPAD", 16, 3, 3));
      e.S("RTRIM", new DD("RTRIM", 16, 1, 1));
      e.S("SECOND", new DD("SECOND", 11, 1, 1));
      e.S("SENTENCES", new DD("SENTENCES", 13, 3, 3));
      e.S("SHA", new DD("SHA", 16, 1, 1));
      e.S("SHA1", new DD("SHA1", 16, 1, 1));
      e.S("SHA2", new DD("SHA2", 16, 1, 2));
      e.S("SHIFTLEFT", new DD("SHIFTLEFT", 12, 2, 2));
      e.S("SHIFTRIGHT", new DD("SHIFTRIGHT", 12, 2, 2));
      e.S("SHIFTRIGHTUNSIGNED", new DD("SHIFTRIGHTUNSIGNED", 12, 2, 2));
      e.S("SIGN", new DD("SIGN", 8, 1, 1));
      e.S("SIGNUM", "");
      e.S("SIN", new DD("SIN", 8, 1, 1));
      e.S("SINH", new DD("SINH", 8, 1, 1));
      e.S("SIZE", new DD("SIZE", 11, 1, 1));
      e.S("SKEWNESS", "");
      e.S("SORT_ARRAY", new DD("SORT_ARRAY", 13, 1, 1));
      e.S("SOUNDEX", new DD("SOUNDEX", 16, 1, 1));
      e.S("SPACE", "");
      e.S("SPARK_PARTITION_ID", "");
      e.S("SPLIT", new DD("SPLIT", 13, 2, 2));
      e.S("SQRT", new DD("SQRT", 8, 1, 1));
      e.S("STACK", "");
      e.S("STD", "");
      e.S("STDDEV", new DD("STDDEV", 8, 1, 1));
      e.S("STDDEV_POP", new DD("STDDEV_POP", 8, 1, 1));
      e.S("STDDEV_SAMP", new DD("STDDEV_SAMP", 8, 1, 1));
      e.S("STRUCT", "");
      e.S("SUBSTR", new DD("SUBSTR", 16, 2, 3));
      e.S("SUBSTRING", new DD("SUBSTRING", 16, 2, 3));
      e.S("SUBSTRING_INDEX", new DD("SUBSTRING_INDEX", 16, 3, 3));
      e.S("SUM", new DD("SUM", 11, 1, 1));
      e.S("TAN", new DD("TAN", 8, 1, 1));
      e.S("TANH", new DD("TANH", 8, 1, 1));
      e.S("TO_DATE", new DD("TO_DATE", 5, 1, 1));
      e.S("TO_UNIX_TIMESTAMP", new DD("TO_UNIX_TIMESTAMP", 12, 0, 2));
      e.S("TO_UTC_TIMESTAMP", new DD("TO_UTC_TIMESTAMP", 6, 1, 2));
      e.S("TRANSLATE", new DD("TRANSLATE", 16, 3, 3));
      e.S("TRIM", new DD("TRIM", 16, 1, 1));
      e.S("TRUNC", new DD("TRUNC", 16, 2, 2));
      e.S("UCASE", new DD("UCASE", 16, 1, 1));
      e.S("UNBASE64", new DD("UNBASE64", 1, 1, 1));
      e.S("UNHEX", new DD("UNHEX", 1, 1, 1));
      e.S("UNIX_TIMESTAMP", new DD("UNIX_TIMESTAMP", 12, 0, 2));
      e.S("UPPER", new DD("UPPER", 16, 1, 1));
      e.S("VAR_POP", new DD("VAR_POP", 8, 1, 1));
      e.S("VAR_SAMP", new DD("VAR_SAMP", 8, 1, 1));
      e.S("VARIANCE", new DD("VARIANCE", 8, 1, 1));
      e.S("WEEKOFYEAR", new DD("WEEKOFYEAR", 11, 1, 1));
      e.S("WHEN", "");
      e.S("WINDOW", "");
      e.S("XPATH", new DD("XPATH", 13, 2, 2));
      e.S("XPATH_BOOLEAN", new DD("XPATH_BOOLEAN", 3, 2, 2));
      e.S("XPATH_DOUBLE", new DD("XPATH_DOUBLE", 8, 2, 2));
      e.S("XPATH_FLOAT", new DD("XPATH_FLOAT", 15, 2, 2));
      e.S("XPATH_INT", new DD("XPATH_INT", 11, 2, 2));
      e.S("XPATH_LONG", new DD("XPATH_LONG", 12, 2, 2));
      e.S("XPATH_NUMBER", new DD("XPATH_NUMBER", 8, 2, 2));
      e.S("XPATH_SHORT", new DD("XPATH_SHORT", 10, 2, 2));
      e.S("XPATH_STRING", new DD("XPATH_STRING", 16, 2, 2));
      e.S("YEAR", new DD("YEAR", 11, 1, 1));
      // The operator symbols | and ~ are registered like function names, with empty-string values.
      e.S("|", "");
      e.S("~", "");
    }
  }
}
