/*
 * Registers three named option sets and picks one for each connection. pm returns "suiteqloptions"
 * when the schema setting equals "SuiteQL", otherwise "parallelpaging" or "serialpaging" by the
 * thread count from GetPagingThreads. Both paging sets start from the BNf defaults and add BRT as
 * the yHW.ee type, and the parallel set also adds yfS.bsh. The SuiteQL set uses BNU and the
 * function list H, and it applies BNf.i last, which writes hs, lQ, ast, a and hc again after the
 * SuiteQL values.
 */
using System;

namespace dno220A {
	internal class BNT : yal {
		public override void pl() {
			var parallelOptions = new yHq();
			BNf.i(parallelOptions);

			parallelOptions.r(yHW.dr, yfS.bsh);
			parallelOptions.r(yHW.ee, typeof(BRT));

			this.i("parallelpaging", parallelOptions);

			var serialOptions = new yHq();
			BNf.i(serialOptions);
			serialOptions.r(yHW.ee, typeof(BRT));

			this.i("serialpaging", serialOptions);

			var suiteQLOptions = new yHq();

			suiteQLOptions.r(yHW.ee, typeof(BNU));
			suiteQLOptions.r(yHW.hs, false);
			suiteQLOptions.r(yHW.e, true);
			suiteQLOptions.r(yHW.@do, "WithPrecedence");
			suiteQLOptions.r(yHW.ast, BNT.H);
			suiteQLOptions.r(yHW.lQ, "LastModifiedDate");
			suiteQLOptions.r(yHW.a, yli.P("-OperationExpression,-SemiAntiJoinEXISTS,-TableExprWithQuery,RightJoin"));
			suiteQLOptions.r(yHW.c, new ylJ());
			suiteQLOptions.r(yHW.n, true);
			suiteQLOptions.r(yHW.hc, "*");
			suiteQLOptions.r(yHW.gS, true);

			BNf.i(suiteQLOptions);

			this.i("suiteqloptions", suiteQLOptions);
		}

		/// <summary>
		/// Function names accepted in formulas: BNB rejects any formula whose name is not in this
		/// list, and the SuiteQL option set registers it under yHW.ast.
		/// </summary>
		public static string[] H = new string[] {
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
			"WIDTH_BUCKET"
		};

		protected internal override string pm() {
			var schema = this.px().mc("schema");
			if (ap.IO(schema, "SuiteQL")) {
				return "suiteqloptions";
			} else {
				int threads = BNT.GetPagingThreads(this.px());
				// Only more than one thread selects parallel paging; 0 and 1 both give serial.
				if (threads > 1) {
					return "parallelpaging";
				} else {
					return "serialpaging";
				}
			}
		}

		/// <summary>
		/// Reads the thread count from Biy.ja; it stays 0 if ap.Iu throws. When the Biy.jd setting
		/// is empty or starts with "202" and a password is set, the count is forced to 1, which
		/// makes pm choose serial paging. With jd "2019.2" the ja value is kept whatever the
		/// password.
		/// </summary>
		private static int GetPagingThreads(lM settings) {
			var version = settings.mc(Biy.jd);
			var useDefault = true;
			if (!(ap.uW(version) || version.StartsWith("202"))) {
				useDefault = false;
			}

			var threads = 0;
			try {
				threads = ap.Iu(settings.mc(Biy.ja), 0);
			} catch (Exception) {
			}

			if (useDefault && ap.uW(settings.mc("password")) == false) {
				threads = 1;
			}

			return threads;
		}
	}
}
