/*
 * Registers three named option sets for the connector and picks one per connection. The
 * suiteqloptions set turns on native SuiteQL with joins, aggregates, grouping, ordering and the
 * FunctionNames list, and uses SuiteQlExpressionFilter as its query handler; the two paging sets
 * use SchemaReader, and only one of them enables parallel paging. SelectOptionsName returns
 * suiteqloptions when the schema setting matches SuiteQL, and otherwise picks parallel paging only
 * when GetSessionCount exceeds 1. The static constructor fills the name arrays that
 * SuiteQLFormulaRewriter reads.
 */
namespace NetSuiteConnector {
	using System;
	internal class SuiteQLOptions : ConfigurationBase {

		/// <summary>
		/// Filled once by the static constructor; FunctionNames is both the supported-function list
		/// for suiteqloptions and the list SuiteQLFormulaRewriter checks every call against.
		/// </summary>
		public static string[] FunctionNames, RestletOperationNames, OAuthOperationNames;

		/// <summary>
		/// The three names passed to G here are the same ones SelectOptionsName returns, so a
		/// rename must change both places.
		/// </summary>
		public override void RegisterQueryOptions() {
			OptionSet parallelOptions = new OptionSet();
			ProviderBootstrap.ApplyProperties(parallelOptions);
			// Only the parallel set sets Paging; the serial set gets the same base properties and
			// handler without it.
			parallelOptions.V(ConnectionFeature.Paging, PagingMode.Parallel);
			parallelOptions.V(ConnectionFeature.QueryHandlerType, typeof (SchemaReader));
			G("parallelpaging", parallelOptions);
			OptionSet serialOptions = new OptionSet();
			ProviderBootstrap.ApplyProperties(serialOptions);
			serialOptions.V(ConnectionFeature.QueryHandlerType, typeof (SchemaReader));
			G("serialpaging", serialOptions);
			OptionSet queryOptions = new OptionSet();
			queryOptions.V(ConnectionFeature.QueryHandlerType, typeof (SuiteQlExpressionFilter));
			queryOptions.V(ConnectionFeature.SupportsNativeQuery, true);
			queryOptions.V(ConnectionFeature.SupportsJoins, true);
			queryOptions.V(ConnectionFeature.SupportsAggregates, true);
			queryOptions.V(ConnectionFeature.ExpressionMode, "WithPrecedence");
			queryOptions.V(ConnectionFeature.SupportedFunctions, SuiteQLOptions.FunctionNames);
			queryOptions.V(ConnectionFeature.DefaultSchema, null);
			queryOptions.V(ConnectionFeature.LastModifiedColumn, "LastModifiedDate");
			// The syntax feature list is given to OptionParser.J as one comma-separated string,
			// with some entries carrying a leading minus.
			queryOptions.V(ConnectionFeature.SyntaxFeatures, OptionParser.J("-OperationExpression,-SemiAntiJoinEXISTS,-TableExprWithQuery,RightJoin,ImplicitCommaJoin"));
			queryOptions.V(ConnectionFeature.ConfigurationProvider, new ConfigurationProvider());
			queryOptions.V(ConnectionFeature.SupportsGroupBy, true);
			queryOptions.V(ConnectionFeature.ColumnWildcard, "*");
			queryOptions.V(ConnectionFeature.SupportsOrderBy, true);
			// Unlike the paging sets, ApplyProperties runs here only after the explicit values
			// have been set.
			ProviderBootstrap.ApplyProperties(queryOptions);
			G("suiteqloptions", queryOptions);
			// The BUILTIN.* definitions are registered with FunctionRegistry after all three
			// option sets.
			RegisterBuiltinFunctions();
		}

		/// <summary>
		/// Each name registered here also appears at the end of FunctionNames, so the rewriter's
		/// check accepts it; the numeric arguments are passed to BuiltinFunctionDef unchanged.
		/// </summary>
		private static void RegisterBuiltinFunctions() {
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.DF", 16, 1, 1));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.CF", 16, 1, 1));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.CONSOLIDATE", 16, 1, 7));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.CURRENCY", 16, 1, 1));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.HIERARCHY", 16, 1, 2));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.MNFILTER", 16, 1, 5));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.NAMED_GROUP", 16, 1, 2));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.RELATIVE_RANGES", 16, 1, 3));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.PERIOD", 16, 1, 4));
			FunctionRegistry.u(new BuiltinFunctionDef("BUILTIN.CURRENCY_CONVERT", 16, 1, 3));
		}

		protected internal override string SelectOptionsName() {
			string text = cD().DD("schema");
			string str;
			// For example, schema SuiteQL gives suiteqloptions; any other schema with a session
			// count of 4 gives parallelpaging, and with 0 or 1 gives serialpaging.
			if (StringUtil.yW(text, "SuiteQL"))
			{
				str = "suiteqloptions";
			}
			else
			{
				int num = SuiteQLOptions.GetSessionCount(cD());
				if (num > 1)
				{
					str = "parallelpaging";
				}
				else
				{
					str = "serialpaging";
				}
			}
			return str;
		}

		/// <summary>
		/// Reads MaximumConcurrentSessionsSetting through yU with 0 as its second argument, and any
		/// exception leaves the count at 0.
		/// </summary>
		private static int GetSessionCount(Connection b) {
			string text = b.DD(ProviderConstants2.VersionSetting);
			bool flag = true;
			// flag turns false only when Ot(version) is false and the version does not start with
			// "202".
			if (!StringUtil.Ot(text) && !text.StartsWith("202"))
			{
				flag = false;
			}
			int num = 0;
			try
			{
				num = StringUtil.yU(b.DD(ProviderConstants2.MaximumConcurrentSessionsSetting), 0);
			}
			catch (Exception)
			{
			}
			// While flag is true, a password setting for which Ot is false forces the count to 1
			// whatever the setting says, which makes SelectOptionsName choose serialpaging.
			if (flag && !StringUtil.Ot(b.DD("password")))
			{
				num = 1;
			}
			int result = num;
			return result;
		}
        /// <summary>
        /// Runs once before the first use of the class, so FunctionNames is filled before the
        /// rewriter or RegisterQueryOptions reads it.
        /// </summary>
        static SuiteQLOptions()
        {
            FunctionNames = new string[]
            {
                "ABS",
                "ACOS",
                "ADD_MONTHS",
                "APPROX_COUNT_DISTINCT",
                "ASCII",
                "ASCIISTR",
                "ASIN",
                "ATAN",
                "ATAN2",
                "AVG",
                "BFILENAME",
                "BITAND",
                "CASE",
                "CEIL",
                "CHARTOROWID",
                "CHR",
                "COALESCE",
                "COMPOSE",
                "CONCAT",
                "CORR",
                "CORR_K",
                "CORR_S",
                "COS",
                "COSH",
                "COUNT",
                "COVAR_POP",
                "COVAR_SAMP",
                "CURRENT_DATE",
                "CURRENT_TIMESTAMP",
                "DECODE",
                "DECOMPOSE",
                "DENSE_RANK",
                "EMPTY_BLOB",
                "EMPTY_CLOB",
                "EXP",
                "EXPR",
                "FLOOR",
                "FROM_TZ",
                "GREATEST",
                "INITCAP",
                "INSTR",
                "ISNULL",
                "LAST_DAY",
                "LEAST",
                "LENGTH",
                "LENGTH2",
                "LENGTH4",
                "LENGTHB",
                "LENGTHC",
                "LN",
                "LOCALTIMESTAMP",
                "LOG",
                "LOWER",
                "LPAD",
                "LTRIM",
                "MAX",
                "MEDIAN",
                "MIN",
                "MOD",
                "MONTHS_BETWEEN",
                "NANVL",
                "NEW_TIME",
                "NEXT_DAY",
                "NLSSORT",
                "NLS_INITCAP",
                "NLS_LOWER",
                "NLS_UPPER",
                "NULLIF",
                "NVL",
                "NVL2",
                "ORA_HASH",
                "POWER",
                "RANK",
                "REGEXP_INSTR",
                "REGEXP_REPLACE",
                "REGEXP_SUBSTR",
                "REMAINDER",
                "REPLACE",
                "ROUND",
                "ROW_NUMBER",
                "RPAD",
                "RTRIM",
                "SIGN",
                "SIN",
                "SINH",
                "SOUNDEX",
                "SQRT",
                "SUBSTR",
                "SUM",
                "SYS_EXTRACT_UTC",
                "TAN",
                "TANH",
                "TO_BINARY_DOUBLE",
                "TO_BINARY_FLOAT",
                "TO_CHAR",
                "TO_CLOB",
                "TO_DATE",
                "TO_MULTI_BYTE",
                "TO_NCHAR",
                "TO_NCLOB",
                "TO_NUMBER",
                "TO_SINGLE_BYTE",
                "TO_TIMESTAMP",
                "TO_TIMESTAMP_TZ",
                "TRANSLATE",
                "TRUNC",
                "TZ_OFFSET",
                "UNISTR",
                "UPPER",
                "VSIZE",
                "WIDTH_BUCKET",
                "BUILTIN.DF",
                "BUILTIN.CF",
                "BUILTIN.CONSOLIDATE",
                "BUILTIN.CURRENCY",
                "BUILTIN.HIERARCHY",
                "BUILTIN.MNFILTER",
                "BUILTIN.NAMED_GROUP",
                "BUILTIN.RELATIVE_RANGES",
                "BUILTIN.PERIOD",
                "BUILTIN.CURRENCY_CONVERT"
            };
            // The three names in OAuthOperationNames also appear in this list.
            SuiteQLOptions.RestletOperationNames = new string[]
            {
                "Attach",
                "AttachRelationship",
                "CheckJobStatus",
                "CreateRestletSchema",
                "CreateSavedSearchSchema",
                "CreateSchema",
                "Detach",
                "DetachRelationship",
                "DownloadFile",
                "GetExtraColumnInfo",
                "GetExtraTableInfo",
                "GetJobResults",
                "GetOAuthAccessToken",
                "GetOAuthAuthorizationURL",
                "GetRoles",
                "SubmitSoapRequest",
                "UploadFile",
                "RefreshOAuthAccessToken",
                "InitializeVendorBill"
            };
            SuiteQLOptions.OAuthOperationNames = new string[]
            {
                "GetOAuthAuthorizationURL",
                "RefreshOAuthAccessToken",
                "GetOAuthAccessToken"
            };
        }
    }
}
