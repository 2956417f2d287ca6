/*
 * Builds a fixed table of capability entries and lets callers look one up by its Rss info-type
 * code. Each entry pairs that code with an Rsc value kind and a boxed value. The constructor fills
 * the table in one pass. Several values are bitmasks computed at that moment by private helpers.
 * Those helpers read a configured comma-separated name list through bof.E.X, or operator names
 * from Z.U, and fall back to built-in lists when nothing is configured. Every helper ORs one flag
 * per recognised name, matching through ContainsName. The internal static methods j, Q, H, d and f
 * derive similar masks or Y/N answers from flags on a Wb object and are never stored in the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rso200I {
	internal sealed class RZM {
		/// <summary>
		/// Holds the entries in the order the constructor adds them. R scans this list front to
		/// back, so if a code were added twice, the first entry would win.
		/// </summary>
		private List<Rst> infos;

		/// <summary>
		/// Every value is fixed when the instance is built. The helper-computed masks read
		/// configuration only here, so later configuration changes are not seen by an existing
		/// instance.
		/// </summary>
		public RZM() {
			Add(Rss.DbmsName, Rsc.String, (object)s.S);
			Add(Rss.DbmsVer, Rsc.String, (object)s.n);
			Add(Rss.ActiveEnvironments, Rsc.Short, (object)0);
			Add(Rss.AsyncMode, Rsc.Integer, (object)0);
			Add(Rss.BatchRowCount, Rsc.Integer, (object)0);
			Add(Rss.BatchSupport, Rsc.Integer, (object)0);
			Add(Rss.DriverHdesc, Rsc.Integer, (object)0);
			Add(Rss.DriverHlib, Rsc.Integer, (object)0);
			Add(Rss.DriverHstmt, Rsc.Integer, (object)0);
			Add(Rss.DriverName, Rsc.String, (object)s.d);
			Add(Rss.DriverOdbcVer, Rsc.String, (object)s.M);
			Add(Rss.DriverVer, Rsc.String, (object)s.abz);
			Add(Rss.DynamicCursorAttributes1, Rsc.Integer, (object)0);
			Add(Rss.DynamicCursorAttributes2, Rsc.Integer, (object)0);
			Add(Rss.ForwardOnlyCursorAttributes1, Rsc.Integer, (object)1);
			Add(Rss.ForwardOnlyCursorAttributes2, Rsc.Integer, (object)0);
			Add(Rss.FileUsage, Rsc.Short, (object)0);
			Add(Rss.GetDataExtensions, Rsc.Integer, (object)15);
			Add(Rss.InfoSchemaViews, Rsc.Integer, (object)0);
			Add(Rss.KeysetCursorAttributes1, Rsc.Integer, (object)0);
			Add(Rss.KeysetCursorAttributes2, Rsc.Integer, (object)0);
			Add(Rss.MaxAsyncConcurrentStatements, Rsc.Integer, (object)0);
			Add(Rss.ActiveStatements, Rsc.Short, (object)0);
			Add(Rss.ActiveConnections, Rsc.Short, (object)0);
			Add(Rss.OdbcInterfaceConformance, Rsc.Integer, (object)1);
			Add(Rss.OdbcVer, Rsc.String, (object)s.l);
			Add(Rss.ParamArrayRowCounts, Rsc.Integer, (object)2);
			Add(Rss.ParamArraySelects, Rsc.Integer, (object)3);
			Add(Rss.RowUpdates, Rsc.String, (object)"N");
			Add(Rss.SearchPatternEscape, Rsc.String, (object)"\\");
			Add(Rss.StaticCursorAttributes1, Rsc.Integer, (object)0);
			Add(Rss.StaticCursorAttributes2, Rsc.Integer, (object)0);
			Add(Rss.AccessibleProcedures, Rsc.String, (object)"N");
			Add(Rss.AccessibleTables, Rsc.String, (object)"N");
			Add(Rss.BookmarkPersistence, Rsc.Integer, (object)0);
			Add(Rss.CollationSeq, Rsc.String, (object)"");
			Add(Rss.ConcatNullBehavior, Rsc.Short, (object)0);
			Add(Rss.CursorCommitBehavior, Rsc.Short, (object)2);
			Add(Rss.CursorRollbackBehavior, Rsc.Short, (object)2);
			Add(Rss.CursorSensitivity, Rsc.Integer, (object)0);
			Add(Rss.DefaultTxnIsolation, Rsc.Integer, (object)0);
			Add(Rss.DescribeParameter, Rsc.String, (object)"N");
			Add(Rss.MultResultSets, Rsc.String, (object)"N");
			Add(Rss.MultipleActiveTxn, Rsc.String, (object)"N");
			Add(Rss.NeedLongDataLen, Rsc.String, (object)"N");
			Add(Rss.NullCollation, Rsc.Short, (object)4);
			Add(Rss.ScrollOptions, Rsc.Integer, (object)1);
			Add(Rss.TxnCapable, Rsc.Short, (object)0);
			Add(Rss.TxnIsolationOption, Rsc.Integer, (object)0);
			Add(Rss.AlterDomain, Rsc.Integer, (object)0);
			Add(Rss.AlterTable, Rsc.Integer, (object)39403);
			Add(Rss.CatalogLocation, Rsc.Short, (object)1);
			Add(Rss.CatalogNameSeparator, Rsc.String, (object)".");
			Add(Rss.ColumnAlias, Rsc.Character, (object)"Y");
			Add(Rss.CorrelationName, Rsc.Short, (object)2);
			Add(Rss.CreateAssertion, Rsc.Integer, (object)0);
			Add(Rss.CreateCharacterSet, Rsc.Integer, (object)0);
			Add(Rss.CreateCollation, Rsc.Integer, (object)0);
			Add(Rss.CreateDomain, Rsc.Integer, (object)0);
			Add(Rss.CreateSchema, Rsc.Integer, (object)0);
			Add(Rss.CreateTable, Rsc.Integer, (object)1);
			Add(Rss.CreateTranslation, Rsc.Integer, (object)0);
			Add(Rss.DdlIndex, Rsc.Integer, (object)0);
			Add(Rss.DropAssertion, Rsc.Integer, (object)0);
			Add(Rss.DropCharacterSet, Rsc.Integer, (object)0);
			Add(Rss.DropCollation, Rsc.Integer, (object)0);
			Add(Rss.DropDomain, Rsc.Integer, (object)0);
			Add(Rss.DropSchema, Rsc.Integer, (object)0);
			Add(Rss.DropTable, Rsc.Integer, (object)1);
			Add(Rss.DropTranslation, Rsc.Integer, (object)0);
			Add(Rss.DropView, Rsc.Integer, (object)1);
			Add(Rss.ExpressionsInOrderBy, Rsc.Character, (object)"N");
			Add(Rss.IdentifierCase, Rsc.Short, (object)4);
			Add(Rss.IndexKeywords, Rsc.Integer, (object)0);
			Add(Rss.InsertStatement, Rsc.Integer, (object)7);
			Add(Rss.Integrity, Rsc.Character, (object)"N");
			Add(Rss.Keywords, Rsc.String, (object)"");
			Add(Rss.LikeEscapeClause, Rsc.Character, (object)"Y");
			Add(Rss.NonNullableColumns, Rsc.Short, (object)1);
			Add(Rss.SqlConformance, Rsc.Integer, (object)1);
			Add(Rss.DatetimeLiterals, Rsc.Integer, (object)7L);
			Add(Rss.OrderByColumnsInSelect, Rsc.Character, (object)"Y");
			Add(Rss.OuterJoins, Rsc.Character, (object)"Y");
			Add(Rss.Procedures, Rsc.Character, (object)"Y");
			Add(Rss.QuotedIdentifierCase, Rsc.Short, (object)4);
			Add(Rss.SpecialCharacters, Rsc.String, (object)"$");
			// GetUnionSupport yields 0, 1 or 3 depending on the union and unionall settings read
			// through s.J.
			Add(Rss.Union, Rsc.Integer, (object)GetUnionSupport());
			Add(Rss.MaxBinaryLiteralLen, Rsc.Integer, (object)0);
			Add(Rss.MaxCharLiteralLen, Rsc.Integer, (object)0);
			Add(Rss.MaxColumnNameLen, Rsc.Short, (object)100);
			Add(Rss.MaxColumnsInGroupBy, Rsc.Short, (object)0);
			Add(Rss.MaxColumnsInIndex, Rsc.Short, (object)0);
			Add(Rss.MaxColumnsInOrderBy, Rsc.Short, (object)0);
			Add(Rss.MaxColumnsInSelect, Rsc.Short, (object)0);
			Add(Rss.MaxColumnsInTable, Rsc.Short, (object)0);
			Add(Rss.MaxCursorNameLen, Rsc.Short, (object)0);
			Add(Rss.MaxIdentifierLen, Rsc.Short, (object)0);
			Add(Rss.MaxIndexSize, Rsc.Integer, (object)0);
			Add(Rss.MaxProcedureNameLen, Rsc.Short, (object)0);
			Add(Rss.MaxRowSize, Rsc.Integer, (object)0);
			Add(Rss.MaxRowSizeIncludesLong, Rsc.String, (object)"N");
			Add(Rss.MaxStatementLen, Rsc.Integer, (object)0);
			Add(Rss.MaxTablesInSelect, Rsc.Short, (object)0);
			Add(Rss.MaxUserNameLen, Rsc.Short, (object)0);
			Add(Rss.ConvertFunctions, Rsc.Integer, (object)2);
			// With no configured numeric list, the built-in names give 8388607, assuming AM.ln
			// matches identical names.
			Add(Rss.NumericFunctions, Rsc.Integer, (object)GetNumericFunctions());
			Add(Rss.StringFunctions, Rsc.Integer, (object)GetStringFunctions());
			Add(Rss.SystemFunctions, Rsc.Integer, (object)GetSystemFunctions());
			// Add and diff intervals share one helper, so both entries always hold the same mask,
			// 511.
			Add(Rss.TimedateAddIntervals, Rsc.Integer, (object)GetTimeDateIntervals());
			Add(Rss.TimedateDiffIntervals, Rsc.Integer, (object)GetTimeDateIntervals());
			// With no configured list, the built-in names give 32252, assuming AM.ln matches
			// identical names.
			Add(Rss.TimedateFunctions, Rsc.Integer, (object)GetTimeDateFunctions());
			Add(Rss.LockTypes, Rsc.Integer, (object)0);
			Add(Rss.OdbcApiConformance, Rsc.Short, (object)1);
			Add(Rss.OdbcSqlConformance, Rsc.Short, (object)1);
			Add(Rss.PosOperations, Rsc.Integer, (object)1);
			Add(Rss.PositionedStatements, Rsc.Integer, (object)0);
			Add(Rss.ScrollConcurrency, Rsc.Integer, (object)1);
			Add(Rss.StaticSensitivity, Rsc.Integer, (object)0);
			// This and the other Sql92 helpers below use fixed name lists, so their masks do not
			// depend on configuration.
			Add(Rss.Sql92DatetimeFunctions, Rsc.Integer, (object)GetSql92DateTimeFunctions());
			Add(Rss.Sql92ForeignKeyDeleteRule, Rsc.Integer, (object)0);
			Add(Rss.Sql92ForeignKeyUpdateRule, Rsc.Integer, (object)0);
			Add(Rss.Sql92Grant, Rsc.Integer, (object)0);
			Add(Rss.Sql92NumericValueFunctions, Rsc.Integer, (object)GetSql92NumericValueFunctions());
			Add(Rss.Sql92Predicates, Rsc.Integer, (object)GetSql92Predicates());
			Add(Rss.Sql92RelationalJoinOperators, Rsc.Integer, (object)858);
			Add(Rss.Sql92Revoke, Rsc.Integer, (object)0);
			Add(Rss.Sql92RowValueConstructor, Rsc.Integer, (object)0);
			Add(Rss.Sql92StringFunctions, Rsc.Integer, (object)GetSql92StringFunctions());
			Add(Rss.Sql92ValueExpressions, Rsc.Integer, (object)GetSql92ValueExpressions());
			Add(Rss.DtcTransitionCost, Rsc.Integer, (object)0);
		}

		/// <summary>
		/// Does a linear search, comparing each entry's L() result with the integer value of
		/// infoType. It returns the first match, or null when no entry matches.
		/// </summary>
		public Rst R(Rss infoType) {
			if (infos != null) {
				foreach (Rst info in infos) {
					if (info.L() == (int)infoType) {
						return info;
					}
				}
			}
			// A code that the constructor never added ends up here, so callers must handle a null
			// result.
			return null;
		}

		/// <summary>
		/// Creates the list on first use and always appends. Duplicates are not checked, and the
		/// enum is stored as its integer value.
		/// </summary>
		private void Add(Rss infoType, Rsc valueType, object value) {
			if (infos == null) {
				infos = new List<Rst>();
			}
			infos.Add(new Rst((int)infoType, valueType, value));
		}

		/// <summary>
		/// Builds an aggregate-function mask from flags on a. With "aggs" set, the six names give
		/// 1|2|4|8|16|32 = 63. With "aggsfull" set, bits up to 64 are forced on, giving 127 whether
		/// or not "aggs" is set. With neither flag, the result is 0.
		/// </summary>
		internal static int j(Wb a) {
			string[] functions = new string[0];
			if (a.mm("aggs")) {
				functions = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT" };
			}
			int mask = 0;
			if (ContainsName(functions, "AVG")) {
				mask |= 1;
			}
			if (ContainsName(functions, "COUNT")) {
				mask |= 2;
			}
			if (ContainsName(functions, "MAX")) {
				mask |= 4;
			}
			if (ContainsName(functions, "MIN")) {
				mask |= 8;
			}
			if (ContainsName(functions, "SUM")) {
				mask |= 16;
			}
			if (ContainsName(functions, "DISTINCT")) {
				mask |= 32;
			}
			// This check runs after the name checks and only adds bits, so it can raise the mask
			// but never clear what "aggs" produced.
			if (a.mm("aggsfull")) {
				mask |= 1 | 2 | 4 | 8 | 16 | 32 | 64;
			}
			return mask;
		}

		/// <summary>
		/// Builds a group-by mask from flags on a. The options list stays empty unless "groupby" is
		/// set, which gives 0.
		/// </summary>
		internal static int Q(Wb a) {
			ArrayList options = new ArrayList();
			if (a.mm("groupby")) {
				// Exactly one of NO_RELATION or EQUALS_SELECT is chosen, so the base value is 3 or
				// 1. Adding COLLATE ORs in 4. For example, groupby plus groupbynorelation plus
				// groupbycollate gives 3|4 = 7, and groupby alone gives 1.
				if (a.mm("groupbynorelation")) {
					options.Add("NO_RELATION");
				} else {
					options.Add("EQUALS_SELECT");
				}
				if (a.mm("groupbycollate")) {
					options.Add("COLLATE");
				}
			}
			// The ArrayList is converted to a string array so the shared ContainsName helper can
			// scan it.
			string[] names = (string[])options.ToArray(typeof(string));
			int mask = 0;
			if (ContainsName(names, "COLLATE")) {
				mask |= 4;
			}
			if (ContainsName(names, "CONTAINS_SELECT")) {
				mask |= 2;
			}
			if (ContainsName(names, "EQUALS_SELECT")) {
				mask |= 1;
			}
			if (ContainsName(names, "NO_RELATION")) {
				mask |= 3;
			}
			return mask;
		}

		/// <summary>
		/// Builds a join mask. "joins" is checked first, so "joinsfull" is consulted only when
		/// "joins" is off. "joins" gives 1|2|4|32 = 39. "joinsfull" alone adds 16 and 64, giving
		/// 119. Neither flag gives 0.
		/// </summary>
		internal static int H(Wb a) {
			string[] joins = new string[0];
			if (a.mm("joins")) {
				joins = new string[] { "LEFT", "RIGHT", "FULL", "INNER" };
			} else if (a.mm("joinsfull")) {
				joins = new string[] { "LEFT", "RIGHT", "FULL", "INNER", "NOT_ORDERED", "ALL_COMPARISON_OPS" };
			}
			int mask = 0;
			if (ContainsName(joins, "LEFT")) {
				mask |= 1;
			}
			if (ContainsName(joins, "RIGHT")) {
				mask |= 2;
			}
			if (ContainsName(joins, "FULL")) {
				mask |= 4;
			}
			if (ContainsName(joins, "INNER")) {
				mask |= 32;
			}
			// NESTED appears in neither list above, so bit 8 stays clear for every flag
			// combination.
			if (ContainsName(joins, "NESTED")) {
				mask |= 8;
			}
			if (ContainsName(joins, "NOT_ORDERED")) {
				mask |= 16;
			}
			if (ContainsName(joins, "ALL_COMPARISON_OPS")) {
				mask |= 64;
			}
			return mask;
		}

		/// <summary>
		/// Builds a subquery mask in the same either-or way. "subqueries" gives 1|2|4 = 7.
		/// "subqueriesfull" alone also adds 16 and 8, giving 31. Neither flag gives 0.
		/// </summary>
		internal static int d(Wb a) {
			string[] subqueries = new string[0];
			if (a.mm("subqueries")) {
				subqueries = new string[] { "COMPARISON", "EXISTS", "IN" };
			} else if (a.mm("subqueriesfull")) {
				subqueries = new string[] { "COMPARISON", "EXISTS", "IN", "CORRELATED_SUBQUERIES", "QUANTIFIED" };
			}
			int mask = 0;
			if (ContainsName(subqueries, "CORRELATED_SUBQUERIES")) {
				mask |= 16;
			}
			if (ContainsName(subqueries, "COMPARISON")) {
				mask |= 1;
			}
			if (ContainsName(subqueries, "EXISTS")) {
				mask |= 2;
			}
			if (ContainsName(subqueries, "IN")) {
				mask |= 4;
			}
			if (ContainsName(subqueries, "QUANTIFIED")) {
				mask |= 8;
			}
			return mask;
		}

		/// <summary>
		/// Bit 2 is nested under bit 1, so "unionall" counts only when "union" is also on. The
		/// possible results are 0, 1 and 3.
		/// </summary>
		private static int GetUnionSupport() {
			int mask = 0;
			if (s.J("union")) {
				mask |= 1;
				if (s.J("unionall")) {
					mask |= 2;
				}
			}
			return mask;
		}

		/// <summary>
		/// Maps string-function names to single-bit flags from 1 up to 8388608. Names that match
		/// none of the checks are ignored.
		/// </summary>
		private static int GetStringFunctions() {
			string[] functions;
			// A null or empty setting selects the built-in list. Any non-empty setting replaces
			// that list entirely, so names left out of it lose their bits.
			string configured = bof.E.X(MoZ.StringFunctions);
			if (!string.IsNullOrEmpty(configured)) {
				// Splitting is left to AM.TH with a comma separator. Whether surrounding spaces
				// survive depends on that call and on how AM.ln compares names.
				functions = AM.TH(configured, ",");
			} else {
				// Assuming AM.ln matches identical names, these fourteen names give 425837.
				// INSERT, LENGTH, REPEAT and the other unlisted names stay clear.
				functions = new string[] {
					"CONCAT", "LEFT", "LTRIM", "LOCATE", "LCASE", "REPLACE", "RIGHT",
					"RTRIM", "SUBSTRING", "UCASE", "ASCII", "CHAR", "SOUNDEX", "SPACE"
				};
			}
			int mask = 0;
			if (ContainsName(functions, "CONCAT")) {
				mask |= 1;
			}
			if (ContainsName(functions, "INSERT")) {
				mask |= 2;
			}
			if (ContainsName(functions, "LEFT")) {
				mask |= 4;
			}
			if (ContainsName(functions, "LTRIM")) {
				mask |= 8;
			}
			if (ContainsName(functions, "LENGTH")) {
				mask |= 16;
			}
			if (ContainsName(functions, "LOCATE")) {
				mask |= 32;
			}
			if (ContainsName(functions, "LCASE")) {
				mask |= 64;
			}
			if (ContainsName(functions, "REPEAT")) {
				mask |= 128;
			}
			if (ContainsName(functions, "REPLACE")) {
				mask |= 256;
			}
			if (ContainsName(functions, "RIGHT")) {
				mask |= 512;
			}
			if (ContainsName(functions, "RTRIM")) {
				mask |= 1024;
			}
			if (ContainsName(functions, "SUBSTRING")) {
				mask |= 2048;
			}
			if (ContainsName(functions, "UCASE")) {
				mask |= 4096;
			}
			if (ContainsName(functions, "ASCII")) {
				mask |= 8192;
			}
			if (ContainsName(functions, "CHAR")) {
				mask |= 16384;
			}
			if (ContainsName(functions, "DIFFERENCE")) {
				mask |= 32768;
			}
			if (ContainsName(functions, "LOCATE_2")) {
				mask |= 65536;
			}
			if (ContainsName(functions, "SOUNDEX")) {
				mask |= 131072;
			}
			if (ContainsName(functions, "SPACE")) {
				mask |= 262144;
			}
			if (ContainsName(functions, "BIT_LENGTH")) {
				mask |= 524288;
			}
			if (ContainsName(functions, "CHAR_LENGTH")) {
				mask |= 1048576;
			}
			if (ContainsName(functions, "CHARACTER_LENGTH")) {
				mask |= 2097152;
			}
			if (ContainsName(functions, "OCTET_LENGTH")) {
				mask |= 4194304;
			}
			if (ContainsName(functions, "POSITION")) {
				mask |= 8388608;
			}
			return mask;
		}

		/// <summary>
		/// Unlike the other function helpers, the fallback list here is empty, so with nothing
		/// configured the mask is 0. Only USERNAME, DATABASE and IFNULL are recognised, giving at
		/// most 7.
		/// </summary>
		private static int GetSystemFunctions() {
			string[] functions;
			string configured = bof.E.X(MoZ.SystemFunctions);
			if (!string.IsNullOrEmpty(configured)) {
				functions = AM.TH(configured, ",");
			} else {
				functions = new string[0];
			}
			int mask = 0;
			if (ContainsName(functions, "USERNAME")) {
				mask |= 1;
			}
			if (ContainsName(functions, "DATABASE")) {
				mask |= 2;
			}
			if (ContainsName(functions, "IFNULL")) {
				mask |= 4;
			}
			return mask;
		}

		/// <summary>
		/// Same configured-or-default scheme as the string functions. The built-in list covers the
		/// 23 names mapped to bits 1 through 4194304, which sum to 8388607. TRUNCATE (8388608) is
		/// set only when it appears in a configured list.
		/// </summary>
		private static int GetNumericFunctions() {
			string[] functions;
			string configured = bof.E.X(MoZ.NumericFunctions);
			if (!string.IsNullOrEmpty(configured)) {
				functions = AM.TH(configured, ",");
			} else {
				functions = new string[] {
					"ABS", "ACOS", "ASIN", "ATAN", "ATAN2", "CEILING", "COS", "COT",
					"EXP", "FLOOR", "LOG", "MOD", "SIGN", "SIN", "SQRT", "TAN",
					"PI", "RAND", "DEGREES", "LOG10", "POWER", "RADIANS", "ROUND"
				};
			}
			int mask = 0;
			if (ContainsName(functions, "ABS")) {
				mask |= 1;
			}
			if (ContainsName(functions, "ACOS")) {
				mask |= 2;
			}
			if (ContainsName(functions, "ASIN")) {
				mask |= 4;
			}
			if (ContainsName(functions, "ATAN")) {
				mask |= 8;
			}
			if (ContainsName(functions, "ATAN2")) {
				mask |= 16;
			}
			if (ContainsName(functions, "CEILING")) {
				mask |= 32;
			}
			if (ContainsName(functions, "COS")) {
				mask |= 64;
			}
			if (ContainsName(functions, "COT")) {
				mask |= 128;
			}
			if (ContainsName(functions, "EXP")) {
				mask |= 256;
			}
			if (ContainsName(functions, "FLOOR")) {
				mask |= 512;
			}
			if (ContainsName(functions, "LOG")) {
				mask |= 1024;
			}
			if (ContainsName(functions, "MOD")) {
				mask |= 2048;
			}
			if (ContainsName(functions, "SIGN")) {
				mask |= 4096;
			}
			if (ContainsName(functions, "SIN")) {
				mask |= 8192;
			}
			if (ContainsName(functions, "SQRT")) {
				mask |= 16384;
			}
			if (ContainsName(functions, "TAN")) {
				mask |= 32768;
			}
			if (ContainsName(functions, "PI")) {
				mask |= 65536;
			}
			if (ContainsName(functions, "RAND")) {
				mask |= 131072;
			}
			if (ContainsName(functions, "DEGREES")) {
				mask |= 262144;
			}
			if (ContainsName(functions, "LOG10")) {
				mask |= 524288;
			}
			if (ContainsName(functions, "POWER")) {
				mask |= 1048576;
			}
			if (ContainsName(functions, "RADIANS")) {
				mask |= 2097152;
			}
			if (ContainsName(functions, "ROUND")) {
				mask |= 4194304;
			}
			if (ContainsName(functions, "TRUNCATE")) {
				mask |= 8388608;
			}
			return mask;
		}

		/// <summary>
		/// The built-in list has none of NOW, CURDATE, CURTIME, DAYNAME, MONTHNAME, the CURRENT_
		/// names or EXTRACT, so those bits come only from a configured list. The default yields
		/// 4+8+16+32+64+128+256+1024+2048+4096+8192+16384 = 32252.
		/// </summary>
		private static int GetTimeDateFunctions() {
			int mask = 0;
			string[] functions;
			string configured = bof.E.X(MoZ.TimeDateFunctions);
			if (!string.IsNullOrEmpty(configured)) {
				functions = AM.TH(configured, ",");
			} else {
				functions = new string[] {
					"DAYOFMONTH", "DAYOFWEEK", "DAYOFYEAR", "MONTH", "QUARTER", "WEEK",
					"YEAR", "HOUR", "MINUTE", "SECOND", "TIMESTAMPADD", "TIMESTAMPDIFF"
				};
			}
			if (ContainsName(functions, "NOW")) {
				mask |= 1;
			}
			if (ContainsName(functions, "CURDATE")) {
				mask |= 2;
			}
			if (ContainsName(functions, "DAYOFMONTH")) {
				mask |= 4;
			}
			if (ContainsName(functions, "DAYOFWEEK")) {
				mask |= 8;
			}
			if (ContainsName(functions, "DAYOFYEAR")) {
				mask |= 16;
			}
			if (ContainsName(functions, "MONTH")) {
				mask |= 32;
			}
			if (ContainsName(functions, "QUARTER")) {
				mask |= 64;
			}
			if (ContainsName(functions, "WEEK")) {
				mask |= 128;
			}
			if (ContainsName(functions, "YEAR")) {
				mask |= 256;
			}
			if (ContainsName(functions, "CURTIME")) {
				mask |= 512;
			}
			if (ContainsName(functions, "HOUR")) {
				mask |= 1024;
			}
			if (ContainsName(functions, "MINUTE")) {
				mask |= 2048;
			}
			if (ContainsName(functions, "SECOND")) {
				mask |= 4096;
			}
			if (ContainsName(functions, "TIMESTAMPADD")) {
				mask |= 8192;
			}
			if (ContainsName(functions, "TIMESTAMPDIFF")) {
				mask |= 16384;
			}
			if (ContainsName(functions, "DAYNAME")) {
				mask |= 32768;
			}
			if (ContainsName(functions, "MONTHNAME")) {
				mask |= 65536;
			}
			if (ContainsName(functions, "CURRENT_DATE")) {
				mask |= 131072;
			}
			if (ContainsName(functions, "CURRENT_TIME")) {
				mask |= 262144;
			}
			if (ContainsName(functions, "CURRENT_TIMESTAMP")) {
				mask |= 524288;
			}
			if (ContainsName(functions, "EXTRACT")) {
				mask |= 1048576;
			}
			return mask;
		}

		/// <summary>
		/// Derives a predicate mask from the operator names returned by Z.U. A null or empty result
		/// leaves the dictionary empty, and the mask is 0.
		/// </summary>
		private static int GetSql92Predicates() {
			int mask = 0;
			string[] operators = Z.U();
			Dictionary<string, bool> supported = new Dictionary<string, bool>();
			if (operators != null && operators.Length > 0) {
				foreach (string op in operators) {
					// Trimming and upper-casing let input such as " like" or "is null" match the
					// upper-case keys checked below.
					string key = op.Trim().ToUpper();
					// The check skips repeated operators, which would otherwise make
					// Dictionary.Add throw.
					if (!supported.ContainsKey(key)) {
						supported.Add(key, true);
					}
				}
			}
			// One operator from a group is enough to set that group's bit. For example, {"=",
			// "like ", "IS NULL"} gives 4096|512|4 = 4612.
			if (supported.ContainsKey(">") || supported.ContainsKey("<") || supported.ContainsKey(">=") || supported.ContainsKey("<=")) {
				mask |= 2048;
			}
			if (supported.ContainsKey("<>") || supported.ContainsKey("!=") || supported.ContainsKey("=")) {
				mask |= 4096;
			}
			if (supported.ContainsKey("EXISTS") || supported.ContainsKey("NOT EXISTS")) {
				mask |= 1;
			}
			if (supported.ContainsKey("IN") || supported.ContainsKey("NOT IN")) {
				mask |= 1024;
			}
			// IS NOT NULL and IS NULL set separate bits, 2 and 4. Unlike the other groups, neither
			// one implies the other.
			if (supported.ContainsKey("IS NOT NULL")) {
				mask |= 2;
			}
			if (supported.ContainsKey("IS NULL")) {
				mask |= 4;
			}
			if (supported.ContainsKey("LIKE") || supported.ContainsKey("NOT LIKE")) {
				mask |= 512;
			}
			if (supported.ContainsKey("ANY") || supported.ContainsKey("ALL")) {
				mask |= 8192;
			}
			return mask;
		}

		/// <summary>
		/// The name list is fixed, so the result is always CASE|CAST = 3 when AM.ln matches
		/// identical names.
		/// </summary>
		private static int GetSql92ValueExpressions() {
			int mask = 0;
			string[] expressions = new string[] { "CASE", "CAST" };
			if (ContainsName(expressions, "CASE")) {
				mask |= 1;
			}
			if (ContainsName(expressions, "CAST")) {
				mask |= 2;
			}
			if (ContainsName(expressions, "COALESCE")) {
				mask |= 4;
			}
			if (ContainsName(expressions, "NULLIF")) {
				mask |= 8;
			}
			return mask;
		}

		/// <summary>
		/// With the fixed list of LOWER and UPPER, the result is 2|4 = 6 when AM.ln matches
		/// identical names.
		/// </summary>
		private static int GetSql92StringFunctions() {
			string[] functions = new string[] { "LOWER", "UPPER" };
			int mask = 0;
			if (ContainsName(functions, "CONVERT")) {
				mask |= 1;
			}
			if (ContainsName(functions, "LOWER")) {
				mask |= 2;
			}
			if (ContainsName(functions, "UPPER")) {
				mask |= 4;
			}
			if (ContainsName(functions, "SUBSTRING")) {
				mask |= 8;
			}
			if (ContainsName(functions, "TRANSLATE")) {
				mask |= 16;
			}
			if (ContainsName(functions, "TRIM")) {
				mask |= 32;
			}
			// TRIM_BOTH sets the same bit as TRIM, so either name yields 32.
			if (ContainsName(functions, "TRIM_BOTH")) {
				mask |= 32;
			}
			if (ContainsName(functions, "TRIM_LEADING")) {
				mask |= 64;
			}
			if (ContainsName(functions, "TRIM_TRAILING")) {
				mask |= 128;
			}
			return mask;
		}

		/// <summary>
		/// With the fixed list, the result is 1|4 = 5. CURRENT_TIME's bit 2 stays clear.
		/// </summary>
		private static int GetSql92DateTimeFunctions() {
			string[] functions = new string[] { "CURRENT_DATE", "CURRENT_TIMESTAMP" };
			int mask = 0;
			if (ContainsName(functions, "CURRENT_DATE")) {
				mask |= 1;
			}
			if (ContainsName(functions, "CURRENT_TIME")) {
				mask |= 2;
			}
			if (ContainsName(functions, "CURRENT_TIMESTAMP")) {
				mask |= 4;
			}
			return mask;
		}

		/// <summary>
		/// With the fixed list, the result is CHAR_LENGTH 2 plus OCTET_LENGTH 16, giving 18.
		/// </summary>
		private static int GetSql92NumericValueFunctions() {
			int mask = 0;
			string[] functions = new string[] { "CHAR_LENGTH", "OCTET_LENGTH" };
			if (ContainsName(functions, "BIT_LENGTH")) {
				mask |= 1;
			}
			if (ContainsName(functions, "CHAR_LENGTH")) {
				mask |= 2;
			}
			if (ContainsName(functions, "CHARACTER_LENGTH")) {
				mask |= 4;
			}
			if (ContainsName(functions, "EXTRACT")) {
				mask |= 8;
			}
			if (ContainsName(functions, "OCTET_LENGTH")) {
				mask |= 16;
			}
			if (ContainsName(functions, "POSITION")) {
				mask |= 32;
			}
			return mask;
		}

		/// <summary>
		/// Sets every bit from 1 to 256 with no conditions, so the result is always 511.
		/// </summary>
		private static int GetTimeDateIntervals() {
			int mask = 0;
			mask |= 1;
			mask |= 2;
			mask |= 4;
			mask |= 8;
			mask |= 16;
			mask |= 32;
			mask |= 64;
			mask |= 128;
			mask |= 256;
			return mask;
		}

		/// <summary>
		/// Returns the string "Y" when either the "limit" or the "top" flag is set on a, and "N"
		/// otherwise.
		/// </summary>
		internal static string f(Wb a) {
			bool supported = a.mm("limit") || a.mm("top");
			return supported ? "Y" : "N";
		}

		/// <summary>
		/// Scans names in order and stops at the first candidate that AM.ln matches. An empty array
		/// returns false.
		/// </summary>
		private static bool ContainsName(string[] names, string name) {
			foreach (string candidate in names) {
				if (AM.ln(candidate, name)) {
					return true;
				}
			}
			return false;
		}
	}
}
