/*
 * Builds an in-memory table of info entries, each pairing an NCd identifier with an NCW type tag
 * and a boxed value, and answers lookups against it by identifier. The constructor fills the table
 * once. Most values are literals, while the bitmask entries come from private helpers that OR in
 * one flag per recognised name, reading their names from JJT.C.f, Y.C or B.X or falling back to
 * built-in lists. Those sources are read only during construction, so a later change to them does
 * not reach an existing instance. The internal static methods instead compute a mask or a Y/N flag
 * from a YT argument on each call, and nothing they return is stored in the table.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;

using rto200H;


namespace rto200H
{
	internal sealed class NCK
	{
		/// <summary>
		/// Created lazily by Add and filled only through it, so it stays null until the first Add;
		/// m treats null as an empty table. Entries keep insertion order, which is the order m
		/// scans.
		/// </summary>
		private List<NCE> infos;

		/// <summary>
		/// Each Add call appends one entry, so this sequence fixes the search order used by m.
		/// Helper calls such as NumericFunctions run here, and their results are boxed once and
		/// kept for the life of the instance.
		/// </summary>
		public NCK()
        {
			Add(NCd.SQL_DBMS_NAME, NCW.String, (Object)Y.w);
			Add(NCd.SQL_DBMS_VER, NCW.String, (Object)Y.B);
			Add(NCd.SQL_ACTIVE_ENVIRONMENTS, NCW.Short, (Object)0);
			Add(NCd.SQL_ASYNC_MODE, NCW.Integer, (Object)0);
			Add(NCd.SQL_BATCH_ROW_COUNT, NCW.Integer, (Object)0);
			Add(NCd.SQL_BATCH_SUPPORT, NCW.Integer, (Object)0);
			Add(NCd.SQL_DRIVER_HDESC, NCW.Integer, (Object)0);
			Add(NCd.SQL_DRIVER_HLIB, NCW.Integer, (Object)0);
			Add(NCd.SQL_DRIVER_HSTMT, NCW.Integer, (Object)0);
			Add(NCd.SQL_DRIVER_NAME, NCW.String, (Object)Y.m);
			Add(NCd.SQL_DRIVER_ODBC_VER, NCW.String, (Object)Y.u);
			Add(NCd.SQL_DRIVER_VER, NCW.String, (Object)Y.k);
			Add(NCd.SQL_DYNAMIC_CURSOR_ATTRIBUTES1, NCW.Integer, (Object)0);
			Add(NCd.SQL_DYNAMIC_CURSOR_ATTRIBUTES2, NCW.Integer, (Object)0);
			Add(NCd.SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES1, NCW.Integer, (Object)1);
			Add(NCd.SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES2, NCW.Integer, (Object)0);
			Add(NCd.SQL_FILE_USAGE, NCW.Short, (Object)0);
			Add(NCd.SQL_GETDATA_EXTENSIONS, NCW.Integer, (Object)15);
			Add(NCd.SQL_INFO_SCHEMA_VIEWS, NCW.Integer, (Object)0);
			Add(NCd.SQL_KEYSET_CURSOR_ATTRIBUTES1, NCW.Integer, (Object)0);
			Add(NCd.SQL_KEYSET_CURSOR_ATTRIBUTES2, NCW.Integer, (Object)0);
			Add(NCd.SQL_MAX_ASYNC_CONCURRENT_STATEMENTS, NCW.Integer, (Object)0);
			Add(NCd.SQL_MAX_CONCURRENT_ACTIVITIES, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_DRIVER_CONNECTIONS, NCW.Short, (Object)0);
			Add(NCd.SQL_ODBC_INTERFACE_CONFORMANCE, NCW.Integer, (Object)1);
			Add(NCd.SQL_ODBC_VER, NCW.String, (Object)Y.e);
			Add(NCd.SQL_PARAM_ARRAY_ROW_COUNTS, NCW.Integer, (Object)2);
			Add(NCd.SQL_PARAM_ARRAY_SELECTS, NCW.Integer, (Object)3);
			// Y/N answers are stored as strings; some entries tag them NCW.String and others
			// NCW.YesNo, and each NCE keeps whichever tag was passed here.
			Add(NCd.SQL_ROW_UPDATES, NCW.String, (Object)"N");
			Add(NCd.SQL_SEARCH_PATTERN_ESCAPE, NCW.String, (Object)"\\");
			Add(NCd.SQL_STATIC_CURSOR_ATTRIBUTES1, NCW.Integer, (Object)0);
			Add(NCd.SQL_STATIC_CURSOR_ATTRIBUTES2, NCW.Integer, (Object)0);
			Add(NCd.SQL_ACCESSIBLE_PROCEDURES, NCW.String, (Object)"N");
			Add(NCd.SQL_ACCESSIBLE_TABLES, NCW.String, (Object)"N");
			Add(NCd.SQL_BOOKMARK_PERSISTENCE, NCW.Integer, (Object)0);
			Add(NCd.SQL_COLLATION_SEQ, NCW.String, (Object)"");
			Add(NCd.SQL_CONCAT_NULL_BEHAVIOR, NCW.Short, (Object)0);
			Add(NCd.SQL_CURSOR_COMMIT_BEHAVIOR, NCW.Short, (Object)2);
			Add(NCd.SQL_CURSOR_ROLLBACK_BEHAVIOR, NCW.Short, (Object)2);
			Add(NCd.SQL_CURSOR_SENSITIVITY, NCW.Integer, (Object)0);
			Add(NCd.SQL_DEFAULT_TXN_ISOLATION, NCW.Integer, (Object)0);
			Add(NCd.SQL_DESCRIBE_PARAMETER, NCW.String, (Object)"N");
			Add(NCd.SQL_MULT_RESULT_SETS, NCW.String, (Object)"N");
			Add(NCd.SQL_MULTIPLE_ACTIVE_TXN, NCW.String, (Object)"N");
			Add(NCd.SQL_NEED_LONG_DATA_LEN, NCW.String, (Object)"N");
			Add(NCd.SQL_NULL_COLLATION, NCW.Short, (Object)4);
			Add(NCd.SQL_SCROLL_OPTIONS, NCW.Integer, (Object)1);
			Add(NCd.SQL_TXN_CAPABLE, NCW.Short, (Object)0);
			Add(NCd.SQL_TXN_ISOLATION_OPTION, NCW.Integer, (Object)0);
			Add(NCd.SQL_ALTER_DOMAIN, NCW.Integer, (Object)0);
			Add(NCd.SQL_ALTER_TABLE, NCW.Integer, (Object)39403);
			Add(NCd.SQL_CATALOG_LOCATION, NCW.Short, (Object)1);
			Add(NCd.SQL_CATALOG_NAME_SEPARATOR, NCW.String, (Object)".");
			Add(NCd.SQL_COLUMN_ALIAS, NCW.YesNo, (Object)"Y");
			Add(NCd.SQL_CORRELATION_NAME, NCW.Short, (Object)2);
			Add(NCd.SQL_CREATE_ASSERTION, NCW.Integer, (Object)0);
			Add(NCd.SQL_CREATE_CHARACTER_SET, NCW.Integer, (Object)0);
			Add(NCd.SQL_CREATE_COLLATION, NCW.Integer, (Object)0);
			Add(NCd.SQL_CREATE_DOMAIN, NCW.Integer, (Object)0);
			Add(NCd.SQL_CREATE_SCHEMA, NCW.Integer, (Object)0);
			Add(NCd.SQL_CREATE_TABLE, NCW.Integer, (Object)1);
			Add(NCd.SQL_CREATE_TRANSLATION, NCW.Integer, (Object)0);
			Add(NCd.SQL_DDL_INDEX, NCW.Integer, (Object)0);
			Add(NCd.SQL_DROP_ASSERTION, NCW.Integer, (Object)0);
			Add(NCd.SQL_DROP_CHARACTER_SET, NCW.Integer, (Object)0);
			Add(NCd.SQL_DROP_COLLATION, NCW.Integer, (Object)0);
			Add(NCd.SQL_DROP_DOMAIN, NCW.Integer, (Object)0);
			Add(NCd.SQL_DROP_SCHEMA, NCW.Integer, (Object)0);
			Add(NCd.SQL_DROP_TABLE, NCW.Integer, (Object)1);
			Add(NCd.SQL_DROP_TRANSLATION, NCW.Integer, (Object)0);
			Add(NCd.SQL_DROP_VIEW, NCW.Integer, (Object)1);
			Add(NCd.SQL_EXPRESSIONS_IN_ORDERBY, NCW.YesNo, (Object)"N");
			Add(NCd.SQL_IDENTIFIER_CASE, NCW.Short, (Object)4);
			Add(NCd.SQL_INDEX_KEYWORDS, NCW.Integer, (Object)0);
			Add(NCd.SQL_INSERT_STATEMENT, NCW.Integer, (Object)7);
			Add(NCd.SQL_INTEGRITY, NCW.YesNo, (Object)"N");
			Add(NCd.SQL_KEYWORDS, NCW.String, (Object)"");
			Add(NCd.SQL_LIKE_ESCAPE_CLAUSE, NCW.YesNo, (Object)"Y");
			Add(NCd.SQL_NON_NULLABLE_COLUMNS, NCW.Short, (Object)1);
			Add(NCd.SQL_SQL_CONFORMANCE, NCW.Integer, (Object)1);
			Add(NCd.SQL_DATETIME_LITERALS, NCW.Integer, (Object)7L);
			Add(NCd.SQL_ORDER_BY_COLUMNS_IN_SELECT, NCW.YesNo, (Object)"Y");
			Add(NCd.SQL_OUTER_JOINS, NCW.YesNo, (Object)"Y");
			Add(NCd.SQL_PROCEDURES, NCW.YesNo, (Object)"Y");
			Add(NCd.SQL_QUOTED_IDENTIFIER_CASE, NCW.Short, (Object)4);
			Add(NCd.SQL_SPECIAL_CHARACTERS, NCW.String, (Object)"$");
			// UnionOptions reads Y.C at construction; for example, "union" and "unionall" both set
			// gives 0x03.
			Add(NCd.SQL_UNION, NCW.Integer, (Object)UnionOptions());
			Add(NCd.SQL_MAX_BINARY_LITERAL_LEN, NCW.Integer, (Object)0);
			Add(NCd.SQL_MAX_CHAR_LITERAL_LEN, NCW.Integer, (Object)0);
			Add(NCd.SQL_MAX_COLUMN_NAME_LEN, NCW.Short, (Object)100);
			Add(NCd.SQL_MAX_COLUMNS_IN_GROUP_BY, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_COLUMNS_IN_INDEX, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_COLUMNS_IN_ORDER_BY, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_COLUMNS_IN_SELECT, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_COLUMNS_IN_TABLE, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_CURSOR_NAME_LEN, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_IDENTIFIER_LEN, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_INDEX_SIZE, NCW.Integer, (Object)0);
			Add(NCd.SQL_MAX_PROCEDURE_NAME_LEN, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_ROW_SIZE, NCW.Integer, (Object)0);
			Add(NCd.SQL_MAX_ROW_SIZE_INCLUDES_LONG, NCW.String, (Object)"N");
			Add(NCd.SQL_MAX_STATEMENT_LEN, NCW.Integer, (Object)0);
			Add(NCd.SQL_MAX_TABLES_IN_SELECT, NCW.Short, (Object)0);
			Add(NCd.SQL_MAX_USER_NAME_LEN, NCW.Short, (Object)0);
			Add(NCd.SQL_CONVERT_FUNCTIONS, NCW.Integer, (Object)2);
			// These helpers read their JJT.C.f setting now; when a setting is null or empty, each
			// falls back to its own default name list.
			Add(NCd.SQL_NUMERIC_FUNCTIONS, NCW.Integer, (Object)NumericFunctions());
			Add(NCd.SQL_STRING_FUNCTIONS, NCW.Integer, (Object)StringFunctions());
			Add(NCd.SQL_SYSTEM_FUNCTIONS, NCW.Integer, (Object)SystemFunctions());
			Add(NCd.SQL_TIMEDATE_ADD_INTERVALS, NCW.Integer, (Object)TimeDateIntervals());
			// Shares TimeDateIntervals with the ADD entry above, so both entries always hold the
			// same mask.
			Add(NCd.SQL_TIMEDATE_DIFF_INTERVALS, NCW.Integer, (Object)TimeDateIntervals());
			Add(NCd.SQL_TIMEDATE_FUNCTIONS, NCW.Integer, (Object)TimeDateFunctions());
			Add(NCd.SQL_LOCK_TYPES, NCW.Integer, (Object)0);
			Add(NCd.SQL_ODBC_API_CONFORMANCE, NCW.Short, (Object)1);
			Add(NCd.SQL_ODBC_SQL_CONFORMANCE, NCW.Short, (Object)1);
			Add(NCd.SQL_POS_OPERATIONS, NCW.Integer, (Object)1);
			Add(NCd.SQL_POSITIONED_STATEMENTS, NCW.Integer, (Object)0);
			Add(NCd.SQL_SCROLL_CONCURRENCY, NCW.Integer, (Object)1);
			Add(NCd.SQL_STATIC_SENSITIVITY, NCW.Integer, (Object)0);
			// From here the SQL92 masks come from fixed name lists, except Predicates, which reads
			// B.X.
			Add(NCd.SQL_SQL92_DATETIME_FUNCTIONS, NCW.Integer, (Object)DateTimeFunctions());
			Add(NCd.SQL_SQL92_FOREIGN_KEY_DELETE_RULE, NCW.Integer, (Object)0);
			Add(NCd.SQL_SQL92_FOREIGN_KEY_UPDATE_RULE, NCW.Integer, (Object)0);
			Add(NCd.SQL_SQL92_GRANT, NCW.Integer, (Object)0);
			Add(NCd.SQL_SQL92_NUMERIC_VALUE_FUNCTIONS, NCW.Integer, (Object)NumericValueFunctions());
			Add(NCd.SQL_SQL92_PREDICATES, NCW.Integer, (Object)Predicates());
			Add(NCd.SQL_SQL92_RELATIONAL_JOIN_OPERATORS, NCW.Integer, (Object)858);
			Add(NCd.SQL_SQL92_REVOKE, NCW.Integer, (Object)0);
			Add(NCd.SQL_SQL92_ROW_VALUE_CONSTRUCTOR, NCW.Integer, (Object)0);
			Add(NCd.SQL_SQL92_STRING_FUNCTIONS, NCW.Integer, (Object)Sql92StringFunctions());
			Add(NCd.SQL_SQL92_VALUE_EXPRESSIONS, NCW.Integer, (Object)ValueExpressions());
			Add(NCd.SQL_DTC_TRANSITION_COST, NCW.Integer, (Object)0);
		}

		/// <summary>
		/// Linear search comparing each entry's N() with the integer value of p. It returns the
		/// first match, so if an identifier were added twice the earlier entry would win. It
		/// returns null when nothing matches or the list was never created, so callers must handle
		/// null.
		/// </summary>
		public NCE m(NCd p)
		{
			if (infos != null)
			{
				for (int i = 0; i < infos.Count; i++)
				{
					NCE j = infos[i];
					if (j.N() == (int)p)
						return j;
				}
			}

			return null;
		}



		/// <summary>
		/// Creates the list on first use and then appends; it does not check for duplicate
		/// identifiers.
		/// </summary>
		void Add(NCd p, NCW A, Object o)
		{
			if (infos == null)
				infos = new List<NCE>();

			infos.Add(new NCE((int)p, A, o));
		}

		/// <summary>
		/// Builds an aggregate-function mask from d. With "aggs" set, and each name matching only
		/// its own check, the six names give 1|2|4|8|16|32 = 63. "aggsfull" then ORs in all seven
		/// bits, giving 127 whether or not "aggs" was set. With neither set the list stays empty
		/// and the result is 0.
		/// </summary>
		internal static int p(YT d)
		{
			string[] list = new string[] { };
			if (d.BW("aggs")) list = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT" };

			int i = 0x0;
			if (Contains(list, "AVG")) i |= 1;
			if (Contains(list, "COUNT")) i |= 2;
			if (Contains(list, "MAX")) i |= 4;
			if (Contains(list, "MIN")) i |= 8;
			if (Contains(list, "SUM")) i |= 16;
			if (Contains(list, "DISTINCT")) i |= 32;
			if (d.BW("aggsfull")) { i |= 1 | 2 | 4 | 8 | 16 | 32 | 64; }

			return i;
		}


		/// <summary>
		/// Turns d's group-by settings into a mask. Without "groupby" the list stays empty and the
		/// result is 0. Otherwise exactly one of NO_RELATION or EQUALS_SELECT is added, followed
		/// optionally by COLLATE.
		/// </summary>
		internal static int Q(YT d)
		{
			ArrayList ch = new ArrayList();
			if (d.BW("groupby"))
			{
				if (d.BW("groupbynorelation")) ch.Add("NO_RELATION"); else ch.Add("EQUALS_SELECT");
				// The entry added must match the "COLLATE" check below, which sets bit 4.
				if (d.BW("groupbycollate")) ch.Add("COLLATE");
			}
			// ArrayList.ToArray(Type) returns an Array, so this cast to string[] is needed before
			// the list can be passed to Contains.
			string[] list = (string[])ch.ToArray(typeof(String));

			int i = 0x0;
			if (Contains(list, "COLLATE")) i |= 4; /* SQL_GB_COLLATE */
			if (Contains(list, "CONTAINS_SELECT")) i |= 2; /* SQL_GB_GROUP_BY_CONTAINS_SELECT */
			if (Contains(list, "EQUALS_SELECT")) i |= 1; /* SQL_GB_GROUP_BY_EQUALS_SELECT */
			// NO_RELATION sets both low bits. "groupbynorelation" alone gives 3 and 7 with
			// "groupbycollate"; the EQUALS_SELECT path gives 1, or 5 with COLLATE.
			if (Contains(list, "NO_RELATION")) i |= (2 | 1); /* SQL_GB_NO_RELATION */

			return i;
		}


		/// <summary>
		/// Join-operator mask from d. "joins" is tested first, so when both it and "joinsfull" are
		/// set the shorter list wins. With each name matching only its own check, "joins" yields
		/// 0x01|0x02|0x04|0x20 = 0x27, and "joinsfull" adds 0x10|0x40 for 0x77. Neither setting
		/// gives 0.
		/// </summary>
		internal static int E(YT d)
		{
			string[] list = new string[] { };
			if (d.BW("joins")) list = new string[] { "LEFT", "RIGHT", "FULL", "INNER" };
			else if (d.BW("joinsfull")) list = new string[] { "LEFT", "RIGHT", "FULL", "INNER", "NOT_ORDERED", "ALL_COMPARISON_OPS" };

			int i = 0x0;
			if (Contains(list, "LEFT")) i |= 0x01;
			if (Contains(list, "RIGHT")) i |= 0x02;
			if (Contains(list, "FULL")) i |= 0x04;
			if (Contains(list, "INNER")) i |= 0x20;
			if (Contains(list, "NESTED")) i |= 0x08;
			if (Contains(list, "NOT_ORDERED")) i |= 0x10;
			if (Contains(list, "ALL_COMPARISON_OPS")) i |= 0x40;

			return i;
		}

		/// <summary>
		/// Subquery mask from d, using the same first-wins order as E. "subqueries" gives
		/// 0x01|0x02|0x04 = 7, "subqueriesfull" adds 0x10 and 0x08 for 0x1F, and neither gives 0.
		/// </summary>
		internal static int K(YT d)
		{
			string[] list = new string[] { };
			if (d.BW("subqueries")) list = new string[] { "COMPARISON", "EXISTS", "IN" };
			else if (d.BW("subqueriesfull")) list = new string[] { "COMPARISON", "EXISTS", "IN", "CORRELATED_SUBQUERIES", "QUANTIFIED" };

			int i = 0x0;
			if (Contains(list, "CORRELATED_SUBQUERIES")) i |= 0x10; /* SQL_SQ_CORRELATED_SUBQUERIES */
			if (Contains(list, "COMPARISON")) i |= 0x01;
			if (Contains(list, "EXISTS")) i |= 0x02;
			if (Contains(list, "IN")) i |= 0x04;
			if (Contains(list, "QUANTIFIED")) i |= 0x08;  /* SQL_SQ_QUANTIFIED */
			return i;
		}

		/// <summary>
		/// UNION_ALL is tested only inside the union branch, so Y.C("unionall") alone leaves the
		/// result 0, while both together give 0x03.
		/// </summary>
		static int UnionOptions()
		{
			int i = 0x00;
			if (Y.C("union"))
			{
				i |= 0x01;  /* SQL_U_UNION */
				if (Y.C("unionall")) i |= 0x02;  /* SQL_U_UNION_ALL */
			}
			else
				i = 0x00; /* No UNION */
			return i;
		}

		/// <summary>
		/// Reads a comma-separated setting through JJT.C.f and passes it with "," to oA.PZ to get
		/// the name list; a null or empty setting selects the built-in list. Each recognised name
		/// ORs in its own bit from 0x1 up to 0x800000. Names with no check below add nothing.
		/// </summary>
		static int StringFunctions()
		{
			string[] list = new string[] { };
			string command = JJT.C.f(EGS.StringFunctions);
			if (!String.IsNullOrEmpty(command))
				list = oA.PZ(command, ",");
			else
				list = new string[] { "CONCAT", "LEFT", "LTRIM", "LOCATE", "LCASE", "REPLACE", "RIGHT", "RTRIM", "SUBSTRING", "UCASE", "ASCII", "CHAR", "SOUNDEX", "SPACE" };

			int i = 0x0;
			if (Contains(list, "CONCAT")) i |= 0x00000001; /* SQL_FN_STR_CONCAT */
			if (Contains(list, "INSERT")) i |= 0x00000002;
			if (Contains(list, "LEFT")) i |= 0x00000004;
			if (Contains(list, "LTRIM")) i |= 0x00000008;
			if (Contains(list, "LENGTH")) i |= 0x00000010;
			if (Contains(list, "LOCATE")) i |= 0x00000020;
			if (Contains(list, "LCASE")) i |= 0x00000040;
			if (Contains(list, "REPEAT")) i |= 0x00000080;
			if (Contains(list, "REPLACE")) i |= 0x00000100;
			if (Contains(list, "RIGHT")) i |= 0x00000200;
			if (Contains(list, "RTRIM")) i |= 0x00000400;
			if (Contains(list, "SUBSTRING")) i |= 0x00000800;
			if (Contains(list, "UCASE")) i |= 0x00001000;
			if (Contains(list, "ASCII")) i |= 0x00002000;
			if (Contains(list, "CHAR")) i |= 0x00004000;
			if (Contains(list, "DIFFERENCE")) i |= 0x00008000;
			if (Contains(list, "LOCATE_2")) i |= 0x00010000;
			if (Contains(list, "SOUNDEX")) i |= 0x00020000;
			if (Contains(list, "SPACE")) i |= 0x00040000;
			if (Contains(list, "BIT_LENGTH")) i |= 0x00080000;
			if (Contains(list, "CHAR_LENGTH")) i |= 0x00100000;
			if (Contains(list, "CHARACTER_LENGTH")) i |= 0x00200000;
			if (Contains(list, "OCTET_LENGTH")) i |= 0x00400000; /* SQL_FN_STR_OCTET_LENGTH */
			if (Contains(list, "POSITION")) i |= 0x00800000; /* SQL_FN_STR_POSITION */
			return i;
		}

		/// <summary>
		/// Follows the same setting-or-default pattern as StringFunctions, but the fallback list is
		/// empty. With no setting the mask is 0, and at most the three checked names can set bits.
		/// </summary>
		static int SystemFunctions()
		{
			string[] list = new string[] { };
			string command = JJT.C.f(EGS.SystemFunctions);
			if (!String.IsNullOrEmpty(command))
				list = oA.PZ(command, ",");
			else
				list = new string[] { };

			int i = 0x0;
			if (Contains(list, "USERNAME")) i |= 0x00000001; /* SQL_FN_SYS_USERNAME */
			if (Contains(list, "DATABASE")) i |= 0x00000002; /* SQL_FN_SYS_DBNAME */
			if (Contains(list, "IFNULL")) i |= 0x00000004; /* SQL_FN_SYS_IFNULL */
			return i;
		}

		/// <summary>
		/// Same setting-or-default pattern. The default list names every function checked below
		/// except TRUNCATE, so that bit comes only from an explicit setting.
		/// </summary>
		static int NumericFunctions()
		{
			string[] list = new string[] { };
			string command = JJT.C.f(EGS.NumericFunctions);
			if (!String.IsNullOrEmpty(command))
				list = oA.PZ(command, ",");
			else
				list = new string[] { "ABS", "ACOS", "ASIN", "ATAN", "ATAN2", "CEILING", "COS", "COT", "EXP", "FLOOR", "LOG", "MOD", "SIGN", "SIN", "SQRT", "TAN", "PI", "RAND", "DEGREES", "LOG10", "POWER", "RADIANS", "ROUND" };

			int i = 0x0;
			if (Contains(list, "ABS")) i |= 0x00000001;
			if (Contains(list, "ACOS")) i |= 0x00000002;
			if (Contains(list, "ASIN")) i |= 0x00000004;
			if (Contains(list, "ATAN")) i |= 0x00000008;
			if (Contains(list, "ATAN2")) i |= 0x00000010;
			if (Contains(list, "CEILING")) i |= 0x00000020;
			if (Contains(list, "COS")) i |= 0x00000040;
			if (Contains(list, "COT")) i |= 0x00000080;
			if (Contains(list, "EXP")) i |= 0x00000100;
			if (Contains(list, "FLOOR")) i |= 0x00000200;
			if (Contains(list, "LOG")) i |= 0x00000400;
			if (Contains(list, "MOD")) i |= 0x00000800;
			if (Contains(list, "SIGN")) i |= 0x00001000;
			if (Contains(list, "SIN")) i |= 0x00002000;
			if (Contains(list, "SQRT")) i |= 0x00004000;
			if (Contains(list, "TAN")) i |= 0x00008000;
			if (Contains(list, "PI")) i |= 0x00010000;
			if (Contains(list, "RAND")) i |= 0x00020000;
			if (Contains(list, "DEGREES")) i |= 0x00040000;
			if (Contains(list, "LOG10")) i |= 0x00080000;
			if (Contains(list, "POWER")) i |= 0x00100000;
			if (Contains(list, "RADIANS")) i |= 0x00200000;
			if (Contains(list, "ROUND")) i |= 0x00400000; /* SQL_FN_NUM_ROUND */
			if (Contains(list, "TRUNCATE")) i |= 0x00800000; /* SQL_FN_NUM_TRUNCATE */

			return i;
		}

		/// <summary>
		/// Same setting-or-default pattern. The default list names twelve of the twenty-one checked
		/// functions; NOW, CURDATE, CURTIME, DAYNAME, MONTHNAME, EXTRACT and the three CURRENT_
		/// forms can set bits only through the setting.
		/// </summary>
		static int TimeDateFunctions()
		{
			int i = 0x0;
			string[] list = new string[] { };
			string command = JJT.C.f(EGS.TimeDateFunctions);
			if (!String.IsNullOrEmpty(command))
				list = oA.PZ(command, ",");
			else
				list = new string[] { "DAYOFMONTH", "DAYOFWEEK", "DAYOFYEAR", "MONTH", "QUARTER", "WEEK", "YEAR", "HOUR", "MINUTE", "SECOND", "TIMESTAMPADD", "TIMESTAMPDIFF" };

			if (Contains(list, "NOW")) i |= 0x00000001;
			if (Contains(list, "CURDATE")) i |= 0x00000002;
			if (Contains(list, "DAYOFMONTH")) i |= 0x00000004;
			if (Contains(list, "DAYOFWEEK")) i |= 0x00000008;
			if (Contains(list, "DAYOFYEAR")) i |= 0x00000010;
			if (Contains(list, "MONTH")) i |= 0x00000020; /* SQL_FN_TD_MONTH */
			if (Contains(list, "QUARTER")) i |= 0x00000040; /* SQL_FN_TD_QUARTER */
			if (Contains(list, "WEEK")) i |= 0x00000080; /* SQL_FN_TD_WEEK */
			if (Contains(list, "YEAR")) i |= 0x00000100; /* SQL_FN_TD_YEAR */
			if (Contains(list, "CURTIME")) i |= 0x00000200; /* SQL_FN_TD_CURTIME */
			if (Contains(list, "HOUR")) i |= 0x00000400;
			if (Contains(list, "MINUTE")) i |= 0x00000800;
			if (Contains(list, "SECOND")) i |= 0x00001000; /* SQL_FN_TD_SECOND */
			if (Contains(list, "TIMESTAMPADD")) i |= 0x00002000;
			if (Contains(list, "TIMESTAMPDIFF")) i |= 0x00004000; /* SQL_FN_TD_TIMESTAMPDIFF */
			if (Contains(list, "DAYNAME")) i |= 0x00008000;
			if (Contains(list, "MONTHNAME")) i |= 0x00010000;
			if (Contains(list, "CURRENT_DATE")) i |= 0x00020000; /* SQL_FN_TD_CURRENT_DATE */
			if (Contains(list, "CURRENT_TIME")) i |= 0x00040000; /* SQL_FN_TD_CURRENT_TIME */
			if (Contains(list, "CURRENT_TIMESTAMP")) i |= 0x00080000; /* SQL_FN_TD_CURRENT_TIMESTAMP */
			if (Contains(list, "EXTRACT")) i |= 0x00100000;  /* SQL_FN_TD_EXTRACT */
			return i;
		}

		/// <summary>
		/// Unlike the other helpers, this one matches exactly. Each string from B.X is trimmed and
		/// upper-cased into a dictionary, and repeats are skipped so Add never throws on a
		/// duplicate key. A null or empty array gives 0. Several spellings share one bit; for
		/// example, B.X returning " like " and "=" gives 0x200|0x1000 = 0x1200.
		/// </summary>
		static int Predicates()
		{
			int i = 0x0;

			string[] vs = B.X();
			Dictionary<string, Boolean> d = new Dictionary<String, Boolean>();

			if (vs != null && vs.Length > 0)
			{
				foreach (string s in vs)
				{
					string ks = s.Trim().ToUpper();
					if (!d.ContainsKey(ks))
						d.Add(ks, true);
				}
			}

			if (d.ContainsKey(">") || d.ContainsKey("<") || d.ContainsKey(">=") || d.ContainsKey("<=")) i |= 0x00000800;
			if (d.ContainsKey("<>") || d.ContainsKey("!=") || d.ContainsKey("=")) i |= 0x00001000;
			if (d.ContainsKey("EXISTS") || d.ContainsKey("NOT EXISTS")) i |= 0x00000001;
			if (d.ContainsKey("IN") || d.ContainsKey("NOT IN")) i |= 0x00000400;
			if (d.ContainsKey("IS NOT NULL")) i |= 0x00000002;
			if (d.ContainsKey("IS NULL")) i |= 0x00000004;
			if (d.ContainsKey("LIKE") || d.ContainsKey("NOT LIKE")) i |= 0x00000200;
			if (d.ContainsKey("ANY") || d.ContainsKey("ALL")) i |= 0x00002000;
			return i;
		}

		/// <summary>
		/// The list is fixed, so no configuration affects the result; when only CASE and CAST match
		/// it is 0x1|0x2 = 3.
		/// </summary>
		static int ValueExpressions()
		{
			int i = 0x0;
			string[] list = new string[] { "CASE", "CAST" };

			if (Contains(list, "CASE")) i |= 0x00000001;
			if (Contains(list, "CAST")) i |= 0x00000002;
			if (Contains(list, "COALESCE")) i |= 0x00000004;
			if (Contains(list, "NULLIF")) i |= 0x00000008;
			return i;
		}
		/// <summary>
		/// Fixed list; when only LOWER and UPPER match the result is 0x2|0x4 = 6. TRIM and
		/// TRIM_BOTH both map to bit 0x20.
		/// </summary>
		static int Sql92StringFunctions ()
		{
			string[] list = new string[] { "LOWER", "UPPER" };
			int i = 0x0;

			if (Contains(list, "CONVERT")) i |= 0x00000001;
			if (Contains(list, "LOWER")) i |= 0x00000002;
			if (Contains(list, "UPPER")) i |= 0x00000004;
			if (Contains(list, "SUBSTRING")) i |= 0x00000008;
			if (Contains(list, "TRANSLATE")) i |= 0x00000010;
			if (Contains(list, "TRIM")) i |= 0x00000020;
			if (Contains(list, "TRIM_BOTH")) i |= 0x00000020;
			if (Contains(list, "TRIM_LEADING")) i |= 0x00000040;
			if (Contains(list, "TRIM_TRAILING")) i |= 0x00000080;
			return i;
		}

		/// <summary>
		/// Fixed list; when only CURRENT_DATE and CURRENT_TIMESTAMP match the result is 0x1|0x4 =
		/// 5.
		/// </summary>
		static int DateTimeFunctions()
		{
			string[] list = new string[] { "CURRENT_DATE", "CURRENT_TIMESTAMP" };
			int i = 0x0;

			if (Contains(list, "CURRENT_DATE")) i |= 0x00000001;
			if (Contains(list, "CURRENT_TIME")) i |= 0x00000002;
			if (Contains(list, "CURRENT_TIMESTAMP")) i |= 0x00000004;
			return i;
		}

		/// <summary>
		/// Fixed list; when only CHAR_LENGTH and OCTET_LENGTH match the result is 0x02|0x10 = 0x12.
		/// </summary>
		static int NumericValueFunctions()
		{
			int i = 0x0;
			string[] list = new string[] { "CHAR_LENGTH", "OCTET_LENGTH" };

			if (Contains(list, "BIT_LENGTH")) i |= 0x00000001;
			if (Contains(list, "CHAR_LENGTH")) i |= 0x00000002;
			if (Contains(list, "CHARACTER_LENGTH")) i |= 0x00000004;
			if (Contains(list, "EXTRACT")) i |= 0x00000008;
			if (Contains(list, "OCTET_LENGTH")) i |= 0x00000010;
			if (Contains(list, "POSITION")) i |= 0x00000020;
			return i;
		}

		/// <summary>
		/// Sets the nine lowest bits unconditionally, so the result is always 0x1FF (511) and
		/// nothing is read.
		/// </summary>
		static int TimeDateIntervals()
		{
			int i = 0x0;
			i |= 0x00000001;
			i |= 0x00000002;
			i |= 0x00000004;
			i |= 0x00000008;
			i |= 0x00000010;
			i |= 0x00000020;
			i |= 0x00000040;
			i |= 0x00000080;
			i |= 0x00000100;
			return i;
		}

		/// <summary>
		/// The conditional operator binds more loosely than ||, so its test is the whole OR.
		/// "limit" or "top" set on p gives "Y"; otherwise the result is "N".
		/// </summary>
		internal static string a(YT p)
		{
			bool t = p.BW("limit") || p.BW("top") ? true : false;
			return t ? "Y" : "N";
		}

		/// <summary>
		/// Returns true at the first entry for which oA.PS(entry, v) is true, and false for an
		/// empty list. Every Contains-based mask in this class therefore depends on how oA.PS
		/// compares the two strings. A null list would throw in the foreach.
		/// </summary>
		static bool Contains(string[] list, string v)
		{
			foreach (string p in list)
			{
				if (oA.PS(p, v))
					return true;
			}
			return false;
		}
	}
}
