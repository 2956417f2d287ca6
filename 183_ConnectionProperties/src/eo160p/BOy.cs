/*
 * Builds a fixed table of info entries keyed by BOL values and answers lookups against it through
 * b. Each entry pairs an info type with a BOE value type and a value. Most values are constants
 * written in the constructor. The rest are Y/N strings or bitmasks from static helpers that read
 * Lu.R, LJ.U, Lu.l or BOv.U and OR one power-of-two flag for each recognised name. Name-list
 * helpers go through Contains, so the matching rules of yM.bR decide which names count. Everything
 * is computed once in the constructor, so later changes to those sources do not reach an existing
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace eo160p {
   internal sealed class BOy {
      /// <summary>
      /// Entries in the order they were added. The first Add creates the list, so it is non-null
      /// once construction finishes. Lookups scan it front to back.
      /// </summary>
      private List<BOk> infos;

      /// <summary>
      /// Each Add appends one entry, and every helper call here runs once, in the order written.
      /// The two outer-join entries each call GetOuterJoinCapabilities on their own, so both get
      /// the same mask. The last entry calls the instance method vP, which reads no instance
      /// fields.
      /// </summary>
      public BOy() {
         Add(BOL.SQL_DBMS_VER, BOE.string_, LJ.f); Add(BOL.SQL_ACTIVE_ENVIRONMENTS, BOE.smallint, 0); Add(BOL.SQL_ASYNC_MODE, BOE.integer, 0);
         Add(BOL.SQL_BATCH_ROW_COUNT, BOE.integer, 0); Add(BOL.SQL_BATCH_SUPPORT, BOE.integer, 0); Add(BOL.SQL_DRIVER_HDESC, BOE.integer, 0);
         Add(BOL.SQL_DRIVER_HLIB, BOE.integer, 0); Add(BOL.SQL_DRIVER_HSTMT, BOE.integer, 0); Add(BOL.SQL_DRIVER_NAME, BOE.string_, LJ.G);
         Add(BOL.SQL_DRIVER_ODBC_VER, BOE.string_, LJ.baz); Add(BOL.SQL_DRIVER_VER, BOE.string_, LJ.k); Add(BOL.SQL_DYNAMIC_CURSOR_ATTRIBUTES1, BOE.integer, 0);
         Add(BOL.SQL_DYNAMIC_CURSOR_ATTRIBUTES2, BOE.integer, 0); Add(BOL.SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES1, BOE.integer, 1); Add(BOL.SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES2, BOE.integer, 0);
         Add(BOL.SQL_FILE_USAGE, BOE.smallint, 0); Add(BOL.SQL_GETDATA_EXTENSIONS, BOE.integer, 15); Add(BOL.SQL_INFO_SCHEMA_VIEWS, BOE.integer, 0);
         Add(BOL.SQL_KEYSET_CURSOR_ATTRIBUTES1, BOE.integer, 0); Add(BOL.SQL_KEYSET_CURSOR_ATTRIBUTES2, BOE.integer, 0); Add(BOL.SQL_MAX_ASYNC_CONCURRENT_STATEMENTS, BOE.integer, 0);
         Add(BOL.SQL_MAX_CONCURRENT_ACTIVITIES, BOE.smallint, 0); Add(BOL.SQL_MAX_DRIVER_CONNECTIONS, BOE.smallint, 0); Add(BOL.SQL_ODBC_INTERFACE_CONFORMANCE, BOE.integer, 1);
         Add(BOL.SQL_ODBC_VER, BOE.string_, LJ.d); Add(BOL.SQL_PARAM_ARRAY_ROW_COUNTS, BOE.integer, 2); Add(BOL.SQL_PARAM_ARRAY_SELECTS, BOE.integer, 3);
         Add(BOL.SQL_ROW_UPDATES, BOE.string_, "N"); Add(BOL.SQL_SEARCH_PATTERN_ESCAPE, BOE.string_, "\\"); Add(BOL.SQL_STATIC_CURSOR_ATTRIBUTES1, BOE.integer, 0);
         Add(BOL.SQL_STATIC_CURSOR_ATTRIBUTES2, BOE.integer, 0); Add(BOL.SQL_ACCESSIBLE_PROCEDURES, BOE.string_, "N"); Add(BOL.SQL_ACCESSIBLE_TABLES, BOE.string_, "N");
         Add(BOL.SQL_BOOKMARK_PERSISTENCE, BOE.integer, 0); Add(BOL.SQL_COLLATION_SEQ, BOE.string_, ""); Add(BOL.SQL_CONCAT_NULL_BEHAVIOR, BOE.smallint, 0);
         Add(BOL.SQL_CURSOR_COMMIT_BEHAVIOR, BOE.smallint, 2); Add(BOL.SQL_CURSOR_ROLLBACK_BEHAVIOR, BOE.smallint, 2); Add(BOL.SQL_CURSOR_SENSITIVITY, BOE.integer, 0);
         Add(BOL.SQL_DEFAULT_TXN_ISOLATION, BOE.integer, 0); Add(BOL.SQL_DESCRIBE_PARAMETER, BOE.string_, "N"); Add(BOL.SQL_MULT_RESULT_SETS, BOE.string_, "N");
         Add(BOL.SQL_MULTIPLE_ACTIVE_TXN, BOE.string_, "N"); Add(BOL.SQL_NEED_LONG_DATA_LEN, BOE.string_, "N"); Add(BOL.SQL_NULL_COLLATION, BOE.smallint, 4);
         Add(BOL.SQL_SCROLL_OPTIONS, BOE.integer, 1); Add(BOL.SQL_TXN_CAPABLE, BOE.smallint, 0); Add(BOL.SQL_TXN_ISOLATION_OPTION, BOE.integer, 0);
         // Besides the helper calls, some entries carry fixed numeric masks written inline, such
         // as 39403 here and 858 for relational join operators, which nothing in this class
         // derives.
         Add(BOL.SQL_AGGREGATE_FUNCTIONS, BOE.integer, GetAggregateFunctions()); Add(BOL.SQL_ALTER_DOMAIN, BOE.integer, 0); Add(BOL.SQL_ALTER_TABLE, BOE.integer, 39403);
         Add(BOL.SQL_CATALOG_LOCATION, BOE.smallint, 1); Add(BOL.SQL_CATALOG_NAME, BOE.char_, "Y"); Add(BOL.SQL_CATALOG_NAME_SEPARATOR, BOE.string_, ".");
         Add(BOL.SQL_CATALOG_USAGE, BOE.integer, 3); Add(BOL.SQL_COLUMN_ALIAS, BOE.char_, "Y"); Add(BOL.SQL_CORRELATION_NAME, BOE.smallint, 2);
         Add(BOL.SQL_CREATE_ASSERTION, BOE.integer, 0); Add(BOL.SQL_CREATE_CHARACTER_SET, BOE.integer, 0); Add(BOL.SQL_CREATE_COLLATION, BOE.integer, 0);
         Add(BOL.SQL_CREATE_DOMAIN, BOE.integer, 0); Add(BOL.SQL_CREATE_SCHEMA, BOE.integer, 0); Add(BOL.SQL_CREATE_TABLE, BOE.integer, 1);
         Add(BOL.SQL_CREATE_TRANSLATION, BOE.integer, 0); Add(BOL.SQL_DDL_INDEX, BOE.integer, 0); Add(BOL.SQL_DROP_ASSERTION, BOE.integer, 0);
         Add(BOL.SQL_DROP_CHARACTER_SET, BOE.integer, 0); Add(BOL.SQL_DROP_COLLATION, BOE.integer, 0); Add(BOL.SQL_DROP_DOMAIN, BOE.integer, 0);
         Add(BOL.SQL_DROP_SCHEMA, BOE.integer, 0); Add(BOL.SQL_DROP_TABLE, BOE.integer, 1); Add(BOL.SQL_DROP_TRANSLATION, BOE.integer, 0);
         Add(BOL.SQL_DROP_VIEW, BOE.integer, 1); Add(BOL.SQL_EXPRESSIONS_IN_ORDERBY, BOE.char_, "N"); Add(BOL.SQL_GROUP_BY, BOE.smallint, GetGroupBy());
         Add(BOL.SQL_IDENTIFIER_CASE, BOE.smallint, 4); Add(BOL.SQL_IDENTIFIER_QUOTE_CHAR, BOE.char_, GetIdentifierQuoteChar()); Add(BOL.SQL_INDEX_KEYWORDS, BOE.integer, 0);
         Add(BOL.SQL_INSERT_STATEMENT, BOE.integer, 7); Add(BOL.SQL_INTEGRITY, BOE.char_, "N"); Add(BOL.SQL_KEYWORDS, BOE.string_, "");
         Add(BOL.SQL_LIKE_ESCAPE_CLAUSE, BOE.char_, "Y"); Add(BOL.SQL_NON_NULLABLE_COLUMNS, BOE.smallint, 1); Add(BOL.SQL_SQL_CONFORMANCE, BOE.integer, 1);
         Add(BOL.SQL_OJ_CAPABILITIES_ODBC2, BOE.integer, GetOuterJoinCapabilities()); Add(BOL.SQL_OJ_CAPABILITIES, BOE.integer, GetOuterJoinCapabilities()); Add(BOL.SQL_ORDER_BY_COLUMNS_IN_SELECT, BOE.char_, "Y");
         Add(BOL.SQL_OUTER_JOINS, BOE.char_, "Y"); Add(BOL.SQL_PROCEDURES, BOE.char_, "Y"); Add(BOL.SQL_QUOTED_IDENTIFIER_CASE, BOE.smallint, 4);
         Add(BOL.SQL_SPECIAL_CHARACTERS, BOE.string_, "$"); Add(BOL.SQL_SUBQUERIES, BOE.integer, GetSubqueries()); Add(BOL.SQL_UNION, BOE.integer, GetUnion());
         Add(BOL.SQL_MAX_BINARY_LITERAL_LEN, BOE.integer, 0); Add(BOL.SQL_MAX_CATALOG_NAME_LEN, BOE.smallint, 100); Add(BOL.SQL_MAX_CHAR_LITERAL_LEN, BOE.integer, 0);
         Add(BOL.SQL_MAX_COLUMN_NAME_LEN, BOE.smallint, 100); Add(BOL.SQL_MAX_COLUMNS_IN_GROUP_BY, BOE.smallint, 0); Add(BOL.SQL_MAX_COLUMNS_IN_INDEX, BOE.smallint, 0);
         Add(BOL.SQL_MAX_COLUMNS_IN_ORDER_BY, BOE.smallint, 0); Add(BOL.SQL_MAX_COLUMNS_IN_SELECT, BOE.smallint, 0); Add(BOL.SQL_MAX_COLUMNS_IN_TABLE, BOE.smallint, 0);
         Add(BOL.SQL_MAX_CURSOR_NAME_LEN, BOE.smallint, 0); Add(BOL.SQL_MAX_IDENTIFIER_LEN, BOE.smallint, 0); Add(BOL.SQL_MAX_INDEX_SIZE, BOE.integer, 0);
         Add(BOL.SQL_MAX_PROCEDURE_NAME_LEN, BOE.smallint, 0); Add(BOL.SQL_MAX_ROW_SIZE, BOE.integer, 0); Add(BOL.SQL_MAX_ROW_SIZE_INCLUDES_LONG, BOE.string_, "N");
         Add(BOL.SQL_MAX_STATEMENT_LEN, BOE.integer, 0); Add(BOL.SQL_MAX_TABLE_NAME_LEN, BOE.smallint, 127); Add(BOL.SQL_MAX_TABLES_IN_SELECT, BOE.smallint, 0);
         Add(BOL.SQL_MAX_USER_NAME_LEN, BOE.smallint, 0); Add(BOL.SQL_CONVERT_FUNCTIONS, BOE.integer, 0); Add(BOL.SQL_NUMERIC_FUNCTIONS, BOE.integer, GetNumericFunctions());
         Add(BOL.SQL_STRING_FUNCTIONS, BOE.integer, GetStringFunctions()); Add(BOL.SQL_SYSTEM_FUNCTIONS, BOE.integer, 0); Add(BOL.SQL_TIMEDATE_ADD_INTERVALS, BOE.integer, 0);
         Add(BOL.SQL_TIMEDATE_DIFF_INTERVALS, BOE.integer, 0); Add(BOL.SQL_TIMEDATE_FUNCTIONS, BOE.integer, GetTimeDateFunctions()); Add(BOL.SQL_FETCH_DIRECTION, BOE.integer, 1);
         Add(BOL.SQL_LOCK_TYPES, BOE.integer, 0); Add(BOL.SQL_ODBC_API_CONFORMANCE, BOE.smallint, 1); Add(BOL.SQL_ODBC_SQL_CONFORMANCE, BOE.smallint, 1);
         Add(BOL.SQL_POS_OPERATIONS, BOE.integer, 1); Add(BOL.SQL_POSITIONED_STATEMENTS, BOE.integer, 0); Add(BOL.SQL_SCROLL_CONCURRENCY, BOE.integer, 1);
         Add(BOL.SQL_STATIC_SENSITIVITY, BOE.integer, 0); Add(BOL.SQL_SQL92_DATETIME_FUNCTIONS, BOE.integer, 0); Add(BOL.SQL_SQL92_FOREIGN_KEY_DELETE_RULE, BOE.integer, 0);
         Add(BOL.SQL_SQL92_FOREIGN_KEY_UPDATE_RULE, BOE.integer, 0); Add(BOL.SQL_SQL92_GRANT, BOE.integer, 0); Add(BOL.SQL_SQL92_NUMERIC_VALUE_FUNCTIONS, BOE.integer, 0);
         Add(BOL.SQL_SQL92_PREDICATES, BOE.integer, GetSql92Predicates()); Add(BOL.SQL_SQL92_RELATIONAL_JOIN_OPERATORS, BOE.integer, 858); Add(BOL.SQL_SQL92_REVOKE, BOE.integer, 0);
         Add(BOL.SQL_SQL92_ROW_VALUE_CONSTRUCTOR, BOE.integer, 0); Add(BOL.SQL_SQL92_STRING_FUNCTIONS, BOE.integer, 0); Add(BOL.SQL_SQL92_VALUE_EXPRESSIONS, BOE.integer, 0);
         Add(BOL.SQL_DTC_TRANSITION_COST, BOE.integer, 0); Add(BOL.DRIVER_LIMIT_SUPPORT, BOE.string_, vP());
      }

      /// <summary>
      /// Linear search by info type, so each lookup costs time proportional to the number of
      /// entries. If two entries shared a type, the one added first would win.
      /// </summary>
      public BOk b(BOL infoType) {
         if (this.infos != null) {
            for (int index = 0; index < this.infos.Count; index++) {
               BOk info = this.infos[index];
               // The enum argument is cast to int because entries store their type as an int, the
               // same cast Add applies when creating them.
               if (info.j() == (int) infoType) {
                  return info;
               }
            }
         }
         // Returned both when the type was never added and when the list was never created, so
         // callers must handle null.
         return null;
      }

      /// <summary>
      /// Creates the list on first use, then appends without checking for an existing entry of the
      /// same type.
      /// </summary>
      private void Add(BOL infoType, BOE valueType, object value) {
         if (this.infos == null) {
            this.infos = new List<BOk>();
         }
         this.infos.Add(new BOk((int) infoType, valueType, value));
      }

      /// <summary>
      /// Builds an aggregate-function mask. When Lu.R("aggs") is true, the six listed names give
      /// 1|2|4|8|16|32 = 63; otherwise the name list is empty and contributes 0.
      /// </summary>
      private static int GetAggregateFunctions() {
         string[] aggsTypes = new string[0];
         if (Lu.R("aggs")) {
            aggsTypes = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT" };
         }
         int num = 0;
         if (Contains(aggsTypes, "AVG")) {
            num = num | 1;
         }
         if (Contains(aggsTypes, "COUNT")) {
            num = num | 2;
         }
         if (Contains(aggsTypes, "MAX")) {
            num = num | 4;
         }
         if (Contains(aggsTypes, "MIN")) {
            num = num | 8;
         }
         if (Contains(aggsTypes, "SUM")) {
            num = num | 16;
         }
         if (Contains(aggsTypes, "DISTINCT")) {
            num = num | 32;
         }
         // Checked on its own after the name list, so Lu.R("aggsfull") gives 127 whether or not
         // "aggs" held. That includes the 64 bit, which no name sets.
         if (Lu.R("aggsfull")) {
            num = num | 1;
            num = num | 2;
            num = num | 4;
            num = num | 8;
            num = num | 16;
            num = num | 32;
            num = num | 64;
         }
         return num;
      }

      /// <summary>
      /// Collects group-by keywords only when Lu.R("groupby") is true; otherwise the list stays
      /// empty and the result is 0. Exactly one of NO_RELATION or EQUALS_SELECT is added, with
      /// COLLATE optional.
      /// </summary>
      private static int GetGroupBy() {
         ArrayList arrayLists = new ArrayList();
         if (Lu.R("groupby")) {
            if (Lu.R("groupbynorelation")) {
               arrayLists.Add("NO_RELATION");
            } else {
               arrayLists.Add("EQUALS_SELECT");
            }
            if (Lu.R("groupbycollate")) {
               arrayLists.Add("COLLATE");
            }
         }
         // ArrayList.ToArray with typeof(string) yields a string[] so the shared Contains helper
         // can be used.
         string[] strArrays = (string[]) arrayLists.ToArray(typeof(string));
         int num = 0;
         if (Contains(strArrays, "COLLATE")) {
            num = num | 4;
         }
         if (Contains(strArrays, "CONTAINS_SELECT")) {
            num = num | 2;
         }
         if (Contains(strArrays, "EQUALS_SELECT")) {
            num = num | 1;
         }
         // 3 sets bits 1 and 2 together. Example: groupby, groupbynorelation and groupbycollate
         // all true give 4|3 = 7. Without groupbynorelation the same settings give 4|1 = 5.
         if (Contains(strArrays, "NO_RELATION")) {
            num = num | 3;
         }
         return num;
      }

      /// <summary>
      /// Reads the open and close quote settings, each defaulting to a double quote. It returns the
      /// open value only when yM.bR accepts the pair; otherwise it returns a plain double quote.
      /// </summary>
      private static string GetIdentifierQuoteChar() {
         string str = BOv.U.F(fhd.IdentifierQuoteOpenChar, "\"");
         string str1 = BOv.U.F(fhd.IdentifierQuoteCloseChar, "\"");
         if (!yM.bR(str, str1)) {
            return "\"";
         }
         return str;
      }

      /// <summary>
      /// Builds an outer-join mask from one of two fixed name lists. "joins" yields 1|2|4|32 = 39.
      /// "joinsfull" adds NOT_ORDERED and ALL_COMPARISON_OPS for 39|16|64 = 119. With neither set,
      /// the list is empty and the result is 0.
      /// </summary>
      private static int GetOuterJoinCapabilities() {
         string[] joinTypes = new string[0];
         // Else-if: when both flags are true, the shorter "joins" list wins and the result is 39,
         // not 119.
         if (Lu.R("joins")) {
            joinTypes = new string[] { "LEFT", "RIGHT", "FULL", "INNER" };
         } else if (Lu.R("joinsfull")) {
            joinTypes = new string[] { "LEFT", "RIGHT", "FULL", "INNER", "NOT_ORDERED", "ALL_COMPARISON_OPS" };
         }
         int num = 0;
         if (Contains(joinTypes, "LEFT")) {
            num = num | 1;
         }
         if (Contains(joinTypes, "RIGHT")) {
            num = num | 2;
         }
         if (Contains(joinTypes, "FULL")) {
            num = num | 4;
         }
         if (Contains(joinTypes, "INNER")) {
            num = num | 32;
         }
         if (Contains(joinTypes, "NESTED")) {
            num = num | 8;
         }
         if (Contains(joinTypes, "NOT_ORDERED")) {
            num = num | 16;
         }
         if (Contains(joinTypes, "ALL_COMPARISON_OPS")) {
            num = num | 64;
         }
         return num;
      }

      /// <summary>
      /// Same pattern for subqueries, with "subqueries" taking precedence over "subqueriesfull".
      /// The first gives COMPARISON|EXISTS|IN = 1|2|4 = 7. The second adds QUANTIFIED and
      /// CORRELATED_SUBQUERIES for 7|8|16 = 31. Neither gives 0.
      /// </summary>
      private static int GetSubqueries() {
         string[] subqueryTypes = new string[0];
         if (Lu.R("subqueries")) {
            subqueryTypes = new string[] { "COMPARISON", "EXISTS", "IN" };
         } else if (Lu.R("subqueriesfull")) {
            subqueryTypes = new string[] { "COMPARISON", "EXISTS", "IN", "CORRELATED_SUBQUERIES", "QUANTIFIED" };
         }
         int num = 0;
         if (Contains(subqueryTypes, "CORRELATED_SUBQUERIES")) {
            num = num | 16;
         }
         if (Contains(subqueryTypes, "COMPARISON")) {
            num = num | 1;
         }
         if (Contains(subqueryTypes, "EXISTS")) {
            num = num | 2;
         }
         if (Contains(subqueryTypes, "IN")) {
            num = num | 4;
         }
         if (Contains(subqueryTypes, "QUANTIFIED")) {
            num = num | 8;
         }
         return num;
      }

      /// <summary>
      /// Reads LJ.U rather than Lu.R. "unionall" is only consulted when "union" is true, so the
      /// result is 0, 1 or 3, never 2 alone.
      /// </summary>
      private static int GetUnion() {
         int num = 0;
         if (LJ.U("union")) {
            num = num | 1;
            if (LJ.U("unionall")) {
               num = num | 2;
            }
         } else {
            num = 0;
         }
         return num;
      }

      /// <summary>
      /// Builds a string-function mask from a comma-separated setting, falling back to a built-in
      /// list when the setting is null or empty.
      /// </summary>
      private static int GetStringFunctions() {
         string[] strArrays;
         string stringFunctions = BOv.U.e(fhd.StringFunctions);
         // If each default name matches only itself, the default list gives
         // 1+4+8+256+512+1024+2048+8192+16384+131072+262144 = 421645.
         if (String.IsNullOrEmpty(stringFunctions)) {
            strArrays = new string[] { "ASCII", "CHAR", "CONCAT", "LEFT", "LTRIM", "REPLACE", "RIGHT", "RTRIM", "SOUNDEX", "SPACE", "SUBSTRING" };
         } else {
            // A non-empty setting replaces the default list entirely; names absent from it
            // contribute nothing. How spaces or case around each name are treated rests on yM.bE
            // and yM.bR.
            strArrays = yM.bE(stringFunctions, ",");
         }
         int num = 0;
         // Each recognised name ORs one distinct power of two from 1 up to 8388608, so flags never
         // overlap. Unknown names in the list are ignored.
         if (Contains(strArrays, "CONCAT")) {
            num = num | 1;
         }
         if (Contains(strArrays, "INSERT")) {
            num = num | 2;
         }
         if (Contains(strArrays, "LEFT")) {
            num = num | 4;
         }
         if (Contains(strArrays, "LTRIM")) {
            num = num | 8;
         }
         if (Contains(strArrays, "LENGTH")) {
            num = num | 16;
         }
         if (Contains(strArrays, "LOCATE")) {
            num = num | 32;
         }
         if (Contains(strArrays, "LCASE")) {
            num = num | 64;
         }
         if (Contains(strArrays, "REPEAT")) {
            num = num | 128;
         }
         if (Contains(strArrays, "REPLACE")) {
            num = num | 256;
         }
         if (Contains(strArrays, "RIGHT")) {
            num = num | 512;
         }
         if (Contains(strArrays, "RTRIM")) {
            num = num | 1024;
         }
         if (Contains(strArrays, "SUBSTRING")) {
            num = num | 2048;
         }
         if (Contains(strArrays, "UCASE")) {
            num = num | 4096;
         }
         if (Contains(strArrays, "ASCII")) {
            num = num | 8192;
         }
         if (Contains(strArrays, "CHAR")) {
            num = num | 16384;
         }
         if (Contains(strArrays, "DIFFERENCE")) {
            num = num | 32768;
         }
         if (Contains(strArrays, "LOCATE_2")) {
            num = num | 65536;
         }
         if (Contains(strArrays, "SOUNDEX")) {
            num = num | 131072;
         }
         if (Contains(strArrays, "SPACE")) {
            num = num | 262144;
         }
         if (Contains(strArrays, "BIT_LENGTH")) {
            num = num | 524288;
         }
         if (Contains(strArrays, "CHAR_LENGTH")) {
            num = num | 1048576;
         }
         if (Contains(strArrays, "CHARACTER_LENGTH")) {
            num = num | 2097152;
         }
         if (Contains(strArrays, "OCTET_LENGTH")) {
            num = num | 4194304;
         }
         if (Contains(strArrays, "POSITION")) {
            num = num | 8388608;
         }
         return num;
      }

      /// <summary>
      /// Same scheme for numeric functions. Of the 24 recognised names, the default list lacks
      /// ATAN2 (16), MOD (2048) and TRUNCATE (8388608). If each name matches only itself, that
      /// gives 16777215 − 8390672 = 8386543.
      /// </summary>
      private static int GetNumericFunctions() {
         string[] strArrays;
         string numericFunctions = BOv.U.e(fhd.NumericFunctions);
         if (String.IsNullOrEmpty(numericFunctions)) {
            strArrays = new string[] { "ABS", "ACOS", "ASIN", "ATAN", "CEILING", "COS", "COT", "DEGREES", "EXP", "FLOOR", "LOG", "LOG10", "PI", "POWER", "RADIANS", "RAND", "ROUND", "SIGN", "SIN", "SQRT", "TAN" };
         } else {
            strArrays = yM.bE(numericFunctions, ",");
         }
         int num = 0;
         if (Contains(strArrays, "ABS")) {
            num = num | 1;
         }
         if (Contains(strArrays, "ACOS")) {
            num = num | 2;
         }
         if (Contains(strArrays, "ASIN")) {
            num = num | 4;
         }
         if (Contains(strArrays, "ATAN")) {
            num = num | 8;
         }
         if (Contains(strArrays, "ATAN2")) {
            num = num | 16;
         }
         if (Contains(strArrays, "CEILING")) {
            num = num | 32;
         }
         if (Contains(strArrays, "COS")) {
            num = num | 64;
         }
         if (Contains(strArrays, "COT")) {
            num = num | 128;
         }
         if (Contains(strArrays, "EXP")) {
            num = num | 256;
         }
         if (Contains(strArrays, "FLOOR")) {
            num = num | 512;
         }
         if (Contains(strArrays, "LOG")) {
            num = num | 1024;
         }
         if (Contains(strArrays, "MOD")) {
            num = num | 2048;
         }
         if (Contains(strArrays, "SIGN")) {
            num = num | 4096;
         }
         if (Contains(strArrays, "SIN")) {
            num = num | 8192;
         }
         if (Contains(strArrays, "SQRT")) {
            num = num | 16384;
         }
         if (Contains(strArrays, "TAN")) {
            num = num | 32768;
         }
         if (Contains(strArrays, "PI")) {
            num = num | 65536;
         }
         if (Contains(strArrays, "RAND")) {
            num = num | 131072;
         }
         if (Contains(strArrays, "DEGREES")) {
            num = num | 262144;
         }
         if (Contains(strArrays, "LOG10")) {
            num = num | 524288;
         }
         if (Contains(strArrays, "POWER")) {
            num = num | 1048576;
         }
         if (Contains(strArrays, "RADIANS")) {
            num = num | 2097152;
         }
         if (Contains(strArrays, "ROUND")) {
            num = num | 4194304;
         }
         if (Contains(strArrays, "TRUNCATE")) {
            num = num | 8388608;
         }
         return num;
      }

      /// <summary>
      /// Same scheme for time and date functions. The default list sets only MONTH (32), YEAR
      /// (256), CURRENT_DATE (131072) and CURRENT_TIMESTAMP (524288), for 655648.
      /// </summary>
      private static int GetTimeDateFunctions() {
         int num = 0;
         string[] strArrays;
         string timeDateFunctions = BOv.U.e(fhd.TimeDateFunctions);
         if (String.IsNullOrEmpty(timeDateFunctions)) {
            strArrays = new string[] { "CURRENT_DATE", "CURRENT_TIMESTAMP", "MONTH", "YEAR" };
         } else {
            strArrays = yM.bE(timeDateFunctions, ",");
         }
         if (Contains(strArrays, "NOW")) {
            num = num | 1;
         }
         if (Contains(strArrays, "CURDATE")) {
            num = num | 2;
         }
         if (Contains(strArrays, "DAYOFMONTH")) {
            num = num | 4;
         }
         if (Contains(strArrays, "DAYOFWEEK")) {
            num = num | 8;
         }
         if (Contains(strArrays, "DAYOFYEAR")) {
            num = num | 16;
         }
         if (Contains(strArrays, "MONTH")) {
            num = num | 32;
         }
         if (Contains(strArrays, "QUARTER")) {
            num = num | 64;
         }
         if (Contains(strArrays, "WEEK")) {
            num = num | 128;
         }
         if (Contains(strArrays, "YEAR")) {
            num = num | 256;
         }
         if (Contains(strArrays, "CURTIME")) {
            num = num | 512;
         }
         if (Contains(strArrays, "HOUR")) {
            num = num | 1024;
         }
         if (Contains(strArrays, "MINUTE")) {
            num = num | 2048;
         }
         if (Contains(strArrays, "SECOND")) {
            num = num | 4096;
         }
         if (Contains(strArrays, "TIMESTAMPADD")) {
            num = num | 8192;
         }
         if (Contains(strArrays, "TIMESTAMPDIFF")) {
            num = num | 16384;
         }
         if (Contains(strArrays, "DAYNAME")) {
            num = num | 32768;
         }
         if (Contains(strArrays, "MONTHNAME")) {
            num = num | 65536;
         }
         if (Contains(strArrays, "CURRENT_DATE")) {
            num = num | 131072;
         }
         if (Contains(strArrays, "CURRENT_TIME")) {
            num = num | 262144;
         }
         if (Contains(strArrays, "CURRENT_TIMESTAMP")) {
            num = num | 524288;
         }
         if (Contains(strArrays, "EXTRACT")) {
            num = num | 1048576;
         }
         return num;
      }

      /// <summary>
      /// Builds a predicate mask from the strings returned by Lu.l. A null or empty array leaves
      /// the table empty and the result 0.
      /// </summary>
      private static int GetSql92Predicates() {
         int num = 0;
         string[] strArrays = Lu.l();
         // The Hashtable is used as a set of normalised predicate names. The ContainsKey guard
         // keeps duplicates such as "in" and "IN " from causing Hashtable.Add to throw.
         Hashtable hashtables = new Hashtable();
         if (strArrays != null && (int) strArrays.Length > 0) {
            string[] predicates = strArrays;
            for (int i = 0; i < predicates.Length; i++) {
               string str = predicates[i];
               // Trimming and upper-casing let " like " match the "LIKE" key below. Example: {" in
               // ", "like", "IN"} stores IN and LIKE, giving 1024|512 = 1536.
               string str1 = str.Trim().ToUpper();
               if (!hashtables.ContainsKey(str1)) {
                  hashtables.Add(str1, true);
               }
            }
         }
         // Several spellings map to one flag, so "<" alone or all four comparison operators set
         // the same 2048 bit.
         if (hashtables.ContainsKey(">") || hashtables.ContainsKey("<") || hashtables.ContainsKey(">=") || hashtables.ContainsKey("<=")) {
            num = num | 2048;
         }
         // Equality and inequality operators, including "!=", share the 4096 bit. Any one of them
         // is enough to set it.
         if (hashtables.ContainsKey("<>") || hashtables.ContainsKey("!=") || hashtables.ContainsKey("=")) {
            num = num | 4096;
         }
         if (hashtables.ContainsKey("EXISTS") || hashtables.ContainsKey("NOT EXISTS")) {
            num = num | 1;
         }
         if (hashtables.ContainsKey("IN") || hashtables.ContainsKey("NOT IN")) {
            num = num | 1024;
         }
         // IS NOT NULL and IS NULL set separate bits (2 and 4), unlike the paired spellings above,
         // so each has to be listed on its own.
         if (hashtables.ContainsKey("IS NOT NULL")) {
            num = num | 2;
         }
         if (hashtables.ContainsKey("IS NULL")) {
            num = num | 4;
         }
         if (hashtables.ContainsKey("LIKE") || hashtables.ContainsKey("NOT LIKE")) {
            num = num | 512;
         }
         // Either ANY or ALL sets the 8192 bit. No key tested here is ever written to the table by
         // this method other than from the Lu.l strings.
         if (hashtables.ContainsKey("ANY") || hashtables.ContainsKey("ALL")) {
            num = num | 8192;
         }
         return num;
      }

      /// <summary>
      /// Returns "Y" when Lu.R is true for "limit" or, failing that, for "top"; otherwise "N". It
      /// is public and non-static, but the constructor also calls it to fill the
      /// DRIVER_LIMIT_SUPPORT entry.
      /// </summary>
      public string vP() {
         bool flag = (Lu.R("limit") ? true : Lu.R("top"));
         return (flag ? "Y" : "N");
      }

      /// <summary>
      /// Returns true on the first element for which yM.bR(element, value) is true, and false for
      /// an empty array. Arrays are scanned in full, so cost grows with list length. A null array
      /// would throw when its Length is read.
      /// </summary>
      private static bool Contains(string[] values, string value) {
         string[] strArrays = values;
         for (int i = 0; i < (int) strArrays.Length; i++) {
            if (yM.bR(strArrays[i], value)) {
               return true;
            }
         }
         return false;
      }
   }
}
