/*
 * Defines named option sets and picks one per connection. dE registers three sets, each built on
 * the shared defaults from erP: parallelpaging adds a paging mode, serialpaging omits it, and
 * suiteqloptions configures SuiteQL with its list of functions. dA returns the name of the set to
 * use, based on the connection's schema setting and on GetVersion.
 */
namespace dno200d
{
	using System;

	internal class erU : xwF
	{
		public override void dE()
		{
			xyL pageroptions = new xyL();
			erP.SetDefaults(pageroptions);
			// The paging mode is the only difference between the parallel and serial sets.
			pageroptions.O(xyt.PagingMode, xCj.f);
			pageroptions.O(xyt.EN, typeof(eNd));
			
			h("parallelpaging", pageroptions);
			
			xyL pageroptions2 = new xyL();
			erP.SetDefaults(pageroptions2);
			pageroptions2.O(xyt.EN, typeof(eNd));
			
			h("serialpaging", pageroptions2);
			
			// SuiteQL options select the err executor, full function support and
			// SupportedFunctions. They exclude the operation-expression and EXISTS semi-anti-join
			// features.
			xyL suiteqloptions = new xyL();
			suiteqloptions.O(xyt.EN, typeof(err));
			suiteqloptions.O(xyt.E, true);
			suiteqloptions.O(xyt.eh, "FullFunction");
			suiteqloptions.O(xyt.pG, SupportedFunctions);
			suiteqloptions.O(xyt.HN, "LastModifiedDate");
			suiteqloptions.O(xyt.dx, xAm.u("-OperationExpression,-SemiAntiJoinEXISTS"));
			suiteqloptions.O(xyt.B, new xAA());
			erP.SetDefaults(suiteqloptions);

			h("suiteqloptions", suiteqloptions);
		}
		
		protected internal override string dA()
		{
			string wsmodel = dQ().io("schema");
			string ret;

			// The schema setting "SuiteQL" takes priority over the version.
			if (Av.Vm(wsmodel, "SuiteQL"))
			{
				ret = "suiteqloptions";
			}
			else
			{
				int version_cur = GetVersion(dQ());

				// Versions above 1 page in parallel; 0 and 1 page serially.
				if (version_cur > 1)
				{
				  ret = "parallelpaging";
				}
				else
				{
				  ret = "serialpaging";
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Reads the version from setting pK, using 0 when it is missing or not a number. The
		/// result is forced to 1 when setting pi is empty or starts with "202" and a password is
		/// set. For example, pK "2" with pi empty gives 1 when a password is present, which means
		/// serial paging, and 2 without one, which means parallel.
		/// </summary>
		private static int GetVersion(Bz connection)
		{
			string version = connection.io(evh.pi);

			bool mktgenterprise = true;
			
			if (!(Av.ky(version) || version.StartsWith("202")))
			{
				mktgenterprise = false;
			}
			
			int version_cur = 0;
				
			try
			{
				version_cur = Av.VW(connection.io(evh.pK), 0);
			} catch (Exception) {}
				
			if (mktgenterprise && Av.ky(connection.io("password")) == false)
			{
				version_cur = 1;
			}

			return version_cur;
		}
		
		/// <summary>
		/// SQL functions passed as the supported set for SuiteQL queries.
		/// </summary>
		public static string[] SupportedFunctions = new string[] {"ABS", "ACOS", "ADD_MONTHS", "APPROX_COUNT_DISTINCT", "ASCII", "ASCIISTR", "ASIN", "ATAN", "ATAN2", "AVG", "BFILENAME", "BITAND", "CASE", "CEIL", "CHARTOROWID", "CHR", "COALESCE", "COMPOSE", "CONCAT", "CORR", "CORR_K", "CORR_S", "COS", "COSH", "COUNT", "COVAR_POP", "COVAR_SAMP", "CURRENT_DATE", "CURRENT_TIMESTAMP", "DECODE", "DECOMPOSE", "DENSE_RANK", "EMPTY_BLOB", "EMPTY_CLOB", "EXP", "EXPR", "FLOOR", "FROM_TZ", "GREATEST", "INITCAP", "INSTR", "LAST_DAY", "LEAST", "LENGTH", "LENGTH2", "LENGTH4", "LENGTHB", "LENGTHC", "LN", "LOCALTIMESTAMP", "LOG", "LOWER", "LPAD", "LTRIM", "MAX", "MEDIAN", "MIN", "MOD", "MONTHS_BETWEEN", "NANVL", "NEW_TIME", "NEXT_DAY", "NLSSORT", "NLS_INITCAP", "NLS_LOWER", "NLS_UPPER", "NULLIF", "NVL", "NVL2", "ORA_HASH", "POWER", "RANK", "REGEXP_INSTR", "REGEXP_REPLACE", "REGEXP_SUBSTR", "REMAINDER", "REPLACE", "ROUND", "ROW_NUMBER", "RPAD", "RTRIM", "SIGN", "SIN", "SINH", "SOUNDEX", "SQRT", "SUBSTR", "SUM", "SYS_EXTRACT_UTC", "TAN", "TANH", "TO_BINARY_DOUBLE", "TO_BINARY_FLOAT", "TO_CHAR", "TO_CLOB", "TO_DATE", "TO_MULTI_BYTE", "TO_NCHAR", "TO_NCLOB", "TO_NUMBER", "TO_SINGLE_BYTE", "TO_TIMESTAMP", "TO_TIMESTAMP_TZ", "TRANSLATE", "TRUNC", "TZ_OFFSET", "UNISTR", "UPPER", "VSIZE", "WIDTH_BUCKET"};
	}
}
