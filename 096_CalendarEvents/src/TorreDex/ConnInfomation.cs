/*
 * Builds a fixed table of connection-level information entries when constructed and lets callers
 * look one up by its ConnInfoType. The constructor appends one OdbcAttribute per entry through
 * Init, in call order, into a single list that FindAttr later scans. Most entries are literal
 * numbers or strings; the rest are computed once, at construction, from SchemaProvider properties,
 * OdbcConfig capability switches and provider options. The computed functions and capabilities are
 * bitmasks: each helper starts at zero and ORs in one flag for each item it finds listed. Values
 * are captured when the object is built, so later changes to those sources only show up in a new
 * instance.
 */
using System.Collections.Generic;
using CalendarEvents;

namespace TorreDex
{
        /// <summary>
        /// Holds the connection information table for one instance; there is no way to add, remove
        /// or replace an entry after the constructor returns.
        /// </summary>
        internal sealed class ConnInfomation
        {
            /// <summary>
            /// Starts null and is created by the first Init call; because the constructor always
            /// calls Init, it is non-null for any constructed instance. Entries keep the order in
            /// which Init was called.
            /// </summary>
            private List<OdbcAttribute> infos;

            /// <summary>
            /// Each Init call appends one entry keyed by the integer value of its ConnInfoType,
            /// stored with its value type and value. Calls made later in this body cannot override
            /// earlier ones, because FindAttr returns the first match.
            /// </summary>
            public ConnInfomation()
            {
                // String entries such as this one copy the OdbcConfig value as it is at
                // construction time, so changing OdbcConfig afterwards does not change this table.
                Init(ConnInfoType.SQL_DBMS_VER, AttrValType.String, OdbcConfig.SQL_DBMS_VER);
                Init(ConnInfoType.SQL_ACTIVE_ENVIRONMENTS, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_ASYNC_MODE, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_BATCH_ROW_COUNT, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_BATCH_SUPPORT, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DRIVER_HDESC, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DRIVER_HLIB, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DRIVER_HSTMT, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DRIVER_NAME, AttrValType.String, OdbcConfig.SQL_DRIVER_NAME);
                Init(ConnInfoType.SQL_DRIVER_ODBC_VER, AttrValType.String, OdbcConfig.SQL_DRIVER_ODBC_VER);
                Init(ConnInfoType.SQL_DRIVER_VER, AttrValType.String, OdbcConfig.SQL_DRIVER_VER);
                Init(ConnInfoType.SQL_DYNAMIC_CURSOR_ATTRIBUTES1, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DYNAMIC_CURSOR_ATTRIBUTES2, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES1, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_FORWARD_ONLY_CURSOR_ATTRIBUTES2, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_FILE_USAGE, AttrValType.Short, 0);
                // Literal integers here and below are stored exactly as written; the constructor
                // does not check them against any schema property.
                Init(ConnInfoType.SQL_GETDATA_EXTENSIONS, AttrValType.Long, 15);
                Init(ConnInfoType.SQL_INFO_SCHEMA_VIEWS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_KEYSET_CURSOR_ATTRIBUTES1, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_KEYSET_CURSOR_ATTRIBUTES2, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_MAX_ASYNC_CONCURRENT_STATEMENTS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_MAX_CONCURRENT_ACTIVITIES, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_DRIVER_CONNECTIONS, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_ODBC_INTERFACE_CONFORMANCE, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_ODBC_VER, AttrValType.String, OdbcConfig.SQL_ODBC_VER);
                Init(ConnInfoType.SQL_PARAM_ARRAY_ROW_COUNTS, AttrValType.Long, 2);
                Init(ConnInfoType.SQL_PARAM_ARRAY_SELECTS, AttrValType.Long, 3);
                // Some yes/no answers are stored as String and others, such as SQL_CATALOG_NAME,
                // as Char, while both carry a one-letter string; callers get whatever AttrValType
                // each entry says.
                Init(ConnInfoType.SQL_ROW_UPDATES, AttrValType.String, "N");
                Init(ConnInfoType.SQL_SEARCH_PATTERN_ESCAPE, AttrValType.String, "\\");
                Init(ConnInfoType.SQL_STATIC_CURSOR_ATTRIBUTES1, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_STATIC_CURSOR_ATTRIBUTES2, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_ACCESSIBLE_PROCEDURES, AttrValType.String, "N");
                Init(ConnInfoType.SQL_ACCESSIBLE_TABLES, AttrValType.String, "N");
                Init(ConnInfoType.SQL_BOOKMARK_PERSISTENCE, AttrValType.Long, 0);
                // An empty string is stored as a real value, not as a missing entry, so FindAttr
                // still returns an attribute for this id.
                Init(ConnInfoType.SQL_COLLATION_SEQ, AttrValType.String, "");
                Init(ConnInfoType.SQL_CONCAT_NULL_BEHAVIOR, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_CURSOR_COMMIT_BEHAVIOR, AttrValType.Short, 2);
                Init(ConnInfoType.SQL_CURSOR_ROLLBACK_BEHAVIOR, AttrValType.Short, 2);
                Init(ConnInfoType.SQL_CURSOR_SENSITIVITY, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DEFAULT_TXN_ISOLATION, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DESCRIBE_PARAMETER, AttrValType.String, "N");
                Init(ConnInfoType.SQL_MULT_RESULT_SETS, AttrValType.String, "N");
                Init(ConnInfoType.SQL_MULTIPLE_ACTIVE_TXN, AttrValType.String, "N");
                Init(ConnInfoType.SQL_NEED_LONG_DATA_LEN, AttrValType.String, "N");
                Init(ConnInfoType.SQL_NULL_COLLATION, AttrValType.Short, 4);
                Init(ConnInfoType.SQL_SCROLL_OPTIONS, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_TXN_CAPABLE, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_TXN_ISOLATION_OPTION, AttrValType.Long, 0);
                // The aggregate mask is computed from schema properties right now; with AVG and
                // MAX listed and the aggsfull capability off, this stores 1 | 4 = 5.
                Init(ConnInfoType.SQL_AGGREGATE_FUNCTIONS, AttrValType.Long, Get_SQL_AGGREGATE_FUNCTIONS());
                Init(ConnInfoType.SQL_ALTER_DOMAIN, AttrValType.Long, 0);
                // This and similar larger literals are fixed masks written out in full rather than
                // built from named flags.
                Init(ConnInfoType.SQL_ALTER_TABLE, AttrValType.Long, 39403);
                Init(ConnInfoType.SQL_QUALIFIER_LOCATION, AttrValType.Short, 1);
                Init(ConnInfoType.SQL_CATALOG_NAME, AttrValType.Char, "Y");
                Init(ConnInfoType.SQL_QUALIFIER_NAME_SEPARATOR, AttrValType.String, ".");
                Init(ConnInfoType.SQL_QUALIFIER_USAGE, AttrValType.Long, 3);
                Init(ConnInfoType.SQL_COLUMN_ALIAS, AttrValType.Char, "Y");
                Init(ConnInfoType.SQL_CORRELATION_NAME, AttrValType.Short, 2);
                Init(ConnInfoType.SQL_CREATE_ASSERTION, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_CREATE_CHARACTER_SET, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_CREATE_COLLATION, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_CREATE_DOMAIN, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_CREATE_SCHEMA, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_CREATE_TABLE, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_CREATE_TRANSLATION, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DDL_INDEX, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DROP_ASSERTION, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DROP_CHARACTER_SET, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DROP_COLLATION, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DROP_DOMAIN, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DROP_SCHEMA, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DROP_TABLE, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_DROP_TRANSLATION, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DROP_VIEW, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_EXPRESSIONS_IN_ORDERBY, AttrValType.Char, "N");
                // Stored as Short; the GROUP_BY helper's result is at most 7, which fits.
                Init(ConnInfoType.SQL_GROUP_BY, AttrValType.Short, Get_SQL_GROUP_BY());
                Init(ConnInfoType.SQL_IDENTIFIER_CASE, AttrValType.Short, 4);
                // The quote character comes from provider options rather than schema properties,
                // and falls back to a backtick.
                Init(ConnInfoType.SQL_IDENTIFIER_QUOTE_CHAR, AttrValType.Char, Get_SQL_IDENTIFIER_QUOTE_CHAR());
                Init(ConnInfoType.SQL_INDEX_KEYWORDS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_INSERT_STATEMENT, AttrValType.Long, 7);
                Init(ConnInfoType.SQL_INTEGRITY, AttrValType.Char, "N");
                Init(ConnInfoType.SQL_KEYWORDS, AttrValType.String, "");
                Init(ConnInfoType.SQL_LIKE_ESCAPE_CLAUSE, AttrValType.Char, "Y");
                Init(ConnInfoType.SQL_NON_NULLABLE_COLUMNS, AttrValType.Short, 1);
                Init(ConnInfoType.SQL_SQL_CONFORMANCE, AttrValType.Long, 1);
                // Both outer join entries call the same helper separately, so each one evaluates
                // the OJ_CAPABILITIES property on its own; with unchanged properties they get the
                // same mask.
                Init(ConnInfoType.SQL_OJ_CAPABILITIES_OLD, AttrValType.Long, Get_SQL_OJ_CAPABILITIES());
                Init(ConnInfoType.SQL_OJ_CAPABILITIES, AttrValType.Long, Get_SQL_OJ_CAPABILITIES());
                Init(ConnInfoType.SQL_ORDER_BY_COLUMNS_IN_SELECT, AttrValType.Char, "Y");
                Init(ConnInfoType.SQL_OUTER_JOINS, AttrValType.Char, "Y");
                Init(ConnInfoType.SQL_PROCEDURES, AttrValType.Char, "Y");
                Init(ConnInfoType.SQL_QUOTED_IDENTIFIER_CASE, AttrValType.Short, 4);
                Init(ConnInfoType.SQL_OWNER_USAGE, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SPECIAL_CHARACTERS, AttrValType.String, "$");
                // Computed from the SUBQUERIES property; see Get_SQL_SUBQUERIES for the bit each
                // item sets.
                Init(ConnInfoType.SQL_SUBQUERIES, AttrValType.Long, Get_SQL_SUBQUERIES());
                // Driven by OdbcConfig capability switches, not by schema properties.
                Init(ConnInfoType.SQL_UNION, AttrValType.Long, Get_SQL_UNIONS());
                Init(ConnInfoType.SQL_MAX_BINARY_LITERAL_LEN, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_MAX_CATALOG_NAME_LEN, AttrValType.Short, 100);
                Init(ConnInfoType.SQL_MAX_CHAR_LITERAL_LEN, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_MAX_COLUMN_NAME_LEN, AttrValType.Short, 100);
                Init(ConnInfoType.SQL_MAX_COLUMNS_IN_GROUP_BY, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_COLUMNS_IN_INDEX, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_COLUMNS_IN_ORDER_BY, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_COLUMNS_IN_SELECT, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_COLUMNS_IN_TABLE, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_CURSOR_NAME_LEN, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_IDENTIFIER_LEN, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_INDEX_SIZE, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_MAX_PROCEDURE_NAME_LEN, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_ROW_SIZE, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_MAX_ROW_SIZE_INCLUDES_LONG, AttrValType.String, "N");
                Init(ConnInfoType.SQL_MAX_STATEMENT_LEN, AttrValType.Long, 0);
                // Table name length is capped at 127, while catalog and column names above use
                // 100; many other maximums are stored as 0.
                Init(ConnInfoType.SQL_MAX_TABLE_NAME_LEN, AttrValType.Short, 127);
                Init(ConnInfoType.SQL_MAX_TABLES_IN_SELECT, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_MAX_USER_NAME_LEN, AttrValType.Short, 0);
                Init(ConnInfoType.SQL_CONVERT_FUNCTIONS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_NUMERIC_FUNCTIONS, AttrValType.Long, Get_SQL_NUMERIC_FUNCTIONS());
                Init(ConnInfoType.SQL_STRING_FUNCTIONS, AttrValType.Long, Get_SQL_STRING_FUNCTIONS());
                Init(ConnInfoType.SQL_SYSTEM_FUNCTIONS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_TIMEDATE_ADD_INTERVALS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_TIMEDATE_DIFF_INTERVALS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_TIMEDATE_FUNCTIONS, AttrValType.Long, Get_SQL_TIMEDATE_FUNCTIONS());
                Init(ConnInfoType.SQL_FETCH_DIRECTION, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_LOCK_TYPES, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_ODBC_API_CONFORMANCE, AttrValType.Short, 1);
                Init(ConnInfoType.SQL_ODBC_SQL_CONFORMANCE, AttrValType.Short, 1);
                Init(ConnInfoType.SQL_POS_OPERATIONS, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_POSITIONED_STATEMENTS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SCROLL_CONCURRENCY, AttrValType.Long, 1);
                Init(ConnInfoType.SQL_STATIC_SENSITIVITY, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_DATETIME_FUNCTIONS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_FOREIGN_KEY_DELETE_RULE, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_FOREIGN_KEY_UPDATE_RULE, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_GRANT, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_NUMERIC_VALUE_FUNCTIONS, AttrValType.Long, 0);
                // Built from the comma-separated SUPPORTED_OPERATORS property rather than from a
                // list checked item by item.
                Init(ConnInfoType.SQL_SQL92_PREDICATES, AttrValType.Long, Get_SQL_SQL92_PREDICATES());
                Init(ConnInfoType.SQL_SQL92_RELATIONAL_JOIN_OPERATORS, AttrValType.Long, 0x35A);
                Init(ConnInfoType.SQL_SQL92_REVOKE, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_ROW_VALUE_CONSTRUCTOR, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_STRING_FUNCTIONS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_SQL92_VALUE_EXPRESSIONS, AttrValType.Long, 0);
                Init(ConnInfoType.SQL_DTC_TRANSITION_COST, AttrValType.Long, 0);
                // The last entry uses a driver-specific id; calling the public GetLimitOrTop here
                // reads the LIMIT and TOP properties once at construction.
                Init(ConnInfoType.EVDEFEN_LIMIT_TOP, AttrValType.String, GetLimitOrTop());
            }

            /// <summary>
            /// Finds an entry by a linear scan comparing each stored id with the integer value of
            /// infoType, so lookup cost grows with the table size.
            /// </summary>
            public OdbcAttribute FindAttr(ConnInfoType infoType)
            {
                if (infos != null)
                {
                    // Scans from the front; if two entries ever shared an id, the one added first
                    // would always be the one returned.
                    for (int i = 0; i < infos.Count; i++)
                    {
                        OdbcAttribute item = infos[i];
                        if (item.Id == (int)infoType)
                        {
                            return item;
                        }
                    }
                }
                // Callers get null both for an id that was never added and when the list was never
                // created, and must check for it before using the result.
                return null;
            }

            /// <summary>
            /// Adds an entry without checking for an existing one with the same id, so duplicates
            /// would be kept and only the first would be reachable through FindAttr.
            /// </summary>
            private void Init(ConnInfoType infoType, AttrValType valueType, object value)
            {
                // Creates the list on first use, which is why infos needs no initializer at its
                // declaration.
                if (infos == null)
                {
                    infos = new List<OdbcAttribute>();
                }
                infos.Add(new OdbcAttribute((int)infoType, valueType, value));
            }

            /// <summary>
            /// Builds the aggregate function mask: AVG 1, COUNT 2, MAX 4, MIN 8, SUM 16 and
            /// DISTINCT 32, each set when the AGGREGATE_FUNCTIONS property lists that item.
            /// </summary>
            private static int Get_SQL_AGGREGATE_FUNCTIONS()
            {
                int num = 0;
                if (SchemaProvider.PropertyContainsItem("AGGREGATE_FUNCTIONS", "AVG", true))
                {
                    num |= 1;
                }
                if (SchemaProvider.PropertyContainsItem("AGGREGATE_FUNCTIONS", "COUNT", true))
                {
                    num |= 2;
                }
                if (SchemaProvider.PropertyContainsItem("AGGREGATE_FUNCTIONS", "MAX", true))
                {
                    num |= 4;
                }
                if (SchemaProvider.PropertyContainsItem("AGGREGATE_FUNCTIONS", "MIN", true))
                {
                    num |= 8;
                }
                if (SchemaProvider.PropertyContainsItem("AGGREGATE_FUNCTIONS", "SUM", true))
                {
                    num |= 16;
                }
                if (SchemaProvider.PropertyContainsItem("AGGREGATE_FUNCTIONS", "DISTINCT", true))
                {
                    num |= 32;
                }
                // When the aggsfull capability is on, all six flags above plus 64 are set
                // regardless of the property, giving 127.
                if (OdbcConfig.SqlCap("aggsfull"))
                {
                    num |= 1;
                    num |= 2;
                    num |= 4;
                    num |= 8;
                    num |= 16;
                    num |= 32;
                    num |= 64;
                }
                return num;
            }

            /// <summary>
            /// Builds the GROUP_BY value from the GROUP_BY property: COLLATE sets 4,
            /// CONTAINS_SELECT 2 and EQUALS_SELECT 1; for example COLLATE and EQUALS_SELECT
            /// together give 5.
            /// </summary>
            private static int Get_SQL_GROUP_BY()
            {
                int num = 0;
                if (SchemaProvider.PropertyContainsItem("GROUP_BY", "COLLATE", true))
                {
                    num |= 4;
                }
                if (SchemaProvider.PropertyContainsItem("GROUP_BY", "CONTAINS_SELECT", true))
                {
                    num |= 2;
                }
                if (SchemaProvider.PropertyContainsItem("GROUP_BY", "EQUALS_SELECT", true))
                {
                    num |= 1;
                }
                // NO_RELATION ORs in 3, which sets both the 1 and 2 bits at once.
                if (SchemaProvider.PropertyContainsItem("GROUP_BY", "NO_RELATION", true))
                {
                    num |= 3;
                }
                return num;
            }

            /// <summary>
            /// Picks the identifier quote from the IdentifierOpenQuote and IdentifierCloseQuote
            /// provider options, each defaulting to a backtick when not set.
            /// </summary>
            private static string Get_SQL_IDENTIFIER_QUOTE_CHAR()
            {
                string text = GoogleProviderRegistry.ProviderOptions.GetValue("IdentifierOpenQuote", "`");
                string value = GoogleProviderRegistry.ProviderOptions.GetValue("IdentifierCloseQuote", "`");
                // Only one character can be reported, so the open quote is used only when
                // StringUtil2.AreEqual says it matches the close quote.
                if (StringUtil2.AreEqual(text, value))
                {
                    return text;
                }
                // A mismatched pair, such as open "[" and close "]", falls back to a backtick
                // instead of reporting either bracket.
                return "`";
            }

            /// <summary>
            /// Builds the outer join mask from OJ_CAPABILITIES: LEFT 1, RIGHT 2, FULL 4, NESTED 8,
            /// NOT_ORDERED 16, INNER 32 and ALL_COMPARISON_OPS 64; for example LEFT, RIGHT and
            /// INNER give 35.
            /// </summary>
            private static int Get_SQL_OJ_CAPABILITIES()
            {
                int num = 0;
                if (SchemaProvider.PropertyContainsItem("OJ_CAPABILITIES", "LEFT", true))
                {
                    num |= 1;
                }
                if (SchemaProvider.PropertyContainsItem("OJ_CAPABILITIES", "RIGHT", true))
                {
                    num |= 2;
                }
                if (SchemaProvider.PropertyContainsItem("OJ_CAPABILITIES", "FULL", true))
                {
                    num |= 4;
                }
                if (SchemaProvider.PropertyContainsItem("OJ_CAPABILITIES", "INNER", true))
                {
                    num |= 32;
                }
                if (SchemaProvider.PropertyContainsItem("OJ_CAPABILITIES", "NESTED", true))
                {
                    num |= 8;
                }
                if (SchemaProvider.PropertyContainsItem("OJ_CAPABILITIES", "NOT_ORDERED", true))
                {
                    num |= 16;
                }
                if (SchemaProvider.PropertyContainsItem("OJ_CAPABILITIES", "ALL_COMPARISON_OPS", true))
                {
                    num |= 64;
                }
                return num;
            }

            /// <summary>
            /// Builds the subquery mask: COMPARISON 1, EXISTS 2, IN 4, QUANTIFIED 8 and
            /// CORRELATED_SUBQUERIES 16; for example EXISTS and IN give 6.
            /// </summary>
            private static int Get_SQL_SUBQUERIES()
            {
                int num = 0;
                if (SchemaProvider.PropertyContainsItem("SUBQUERIES", "CORRELATED_SUBQUERIES", true))
                {
                    num |= 16;
                }
                if (SchemaProvider.PropertyContainsItem("SUBQUERIES", "COMPARISON", true))
                {
                    num |= 1;
                }
                if (SchemaProvider.PropertyContainsItem("SUBQUERIES", "EXISTS", true))
                {
                    num |= 2;
                }
                if (SchemaProvider.PropertyContainsItem("SUBQUERIES", "IN", true))
                {
                    num |= 4;
                }
                if (SchemaProvider.PropertyContainsItem("SUBQUERIES", "QUANTIFIED", true))
                {
                    num |= 8;
                }
                return num;
            }

            /// <summary>
            /// Builds the UNION mask from OdbcConfig switches: union gives 1, and union together
            /// with unionall gives 3.
            /// </summary>
            private static int Get_SQL_UNIONS()
            {
                int num = 0;
                if (OdbcConfig.SqlCap("union"))
                {
                    num |= 1;
                    // unionall is checked only inside the union branch, so unionall on its own
                    // still yields 0.
                    if (OdbcConfig.SqlCap("unionall"))
                    {
                        num |= 2;
                    }
                }
                else
                {
                    num = 0;
                }
                return num;
            }

            /// <summary>
            /// Builds the string function mask from STRING_FUNCTIONS; each listed name sets its own
            /// power of two, from CONCAT at 1 up to POSITION at 8388608, so all flags together
            /// still fit in an int.
            /// </summary>
            private static int Get_SQL_STRING_FUNCTIONS()
            {
                int num = 0;
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "CONCAT", true))
                {
                    num |= 1;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "INSERT", true))
                {
                    num |= 2;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "LEFT", true))
                {
                    num |= 4;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "LTRIM", true))
                {
                    num |= 8;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "LENGTH", true))
                {
                    num |= 16;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "LOCATE", true))
                {
                    num |= 32;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "LCASE", true))
                {
                    num |= 64;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "REPEAT", true))
                {
                    num |= 128;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "REPLACE", true))
                {
                    num |= 256;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "RIGHT", true))
                {
                    num |= 512;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "RTRIM", true))
                {
                    num |= 1024;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "SUBSTRING", true))
                {
                    num |= 2048;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "UCASE", true))
                {
                    num |= 4096;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "ASCII", true))
                {
                    num |= 8192;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "CHAR", true))
                {
                    num |= 16384;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "DIFFERENCE", true))
                {
                    num |= 32768;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "LOCATE_2", true))
                {
                    num |= 65536;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "SOUNDEX", true))
                {
                    num |= 131072;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "SPACE", true))
                {
                    num |= 262144;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "BIT_LENGTH", true))
                {
                    num |= 524288;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "CHAR_LENGTH", true))
                {
                    num |= 1048576;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "CHARACTER_LENGTH", true))
                {
                    num |= 2097152;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "OCTET_LENGTH", true))
                {
                    num |= 4194304;
                }
                if (SchemaProvider.PropertyContainsItem("STRING_FUNCTIONS", "POSITION", true))
                {
                    num |= 8388608;
                }
                return num;
            }

            /// <summary>
            /// Builds the numeric function mask from NUMERIC_FUNCTIONS; each name has its own power
            /// of two, from ABS at 1 up to TRUNCATE at 8388608, and unlisted names leave their bit
            /// clear.
            /// </summary>
            private static int Get_SQL_NUMERIC_FUNCTIONS()
            {
                int num = 0;
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "ABS", true))
                {
                    num |= 1;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "ACOS", true))
                {
                    num |= 2;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "ASIN", true))
                {
                    num |= 4;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "ATAN", true))
                {
                    num |= 8;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "ATAN2", true))
                {
                    num |= 16;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "CEILING", true))
                {
                    num |= 32;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "COS", true))
                {
                    num |= 64;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "COT", true))
                {
                    num |= 128;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "EXP", true))
                {
                    num |= 256;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "FLOOR", true))
                {
                    num |= 512;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "LOG", true))
                {
                    num |= 1024;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "MOD", true))
                {
                    num |= 2048;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "SIGN", true))
                {
                    num |= 4096;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "SIN", true))
                {
                    num |= 8192;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "SQRT", true))
                {
                    num |= 16384;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "TAN", true))
                {
                    num |= 32768;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "PI", true))
                {
                    num |= 65536;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "RAND", true))
                {
                    num |= 131072;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "DEGREES", true))
                {
                    num |= 262144;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "LOG10", true))
                {
                    num |= 524288;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "POWER", true))
                {
                    num |= 1048576;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "RADIANS", true))
                {
                    num |= 2097152;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "ROUND", true))
                {
                    num |= 4194304;
                }
                if (SchemaProvider.PropertyContainsItem("NUMERIC_FUNCTIONS", "TRUNCATE", true))
                {
                    num |= 8388608;
                }
                return num;
            }

            /// <summary>
            /// Builds the date and time function mask from TIMEDATE_FUNCTIONS; each name has its
            /// own power of two, from NOW at 1 up to EXTRACT at 1048576.
            /// </summary>
            private static int Get_SQL_TIMEDATE_FUNCTIONS()
            {
                int num = 0;
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "NOW", true))
                {
                    num |= 1;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "CURDATE", true))
                {
                    num |= 2;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "DAYOFMONTH", true))
                {
                    num |= 4;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "DAYOFWEEK", true))
                {
                    num |= 8;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "DAYOFYEAR", true))
                {
                    num |= 16;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "MONTH", true))
                {
                    num |= 32;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "QUARTER", true))
                {
                    num |= 64;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "WEEK", true))
                {
                    num |= 128;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "YEAR", true))
                {
                    num |= 256;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "CURTIME", true))
                {
                    num |= 512;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "HOUR", true))
                {
                    num |= 1024;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "MINUTE", true))
                {
                    num |= 2048;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "SECOND", true))
                {
                    num |= 4096;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "TIMESTAMPADD", true))
                {
                    num |= 8192;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "TIMESTAMPDIFF", true))
                {
                    num |= 16384;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "DAYNAME", true))
                {
                    num |= 32768;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "MONTHNAME", true))
                {
                    num |= 65536;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "CURRENT_DATE", true))
                {
                    num |= 131072;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "CURRENT_TIME", true))
                {
                    num |= 262144;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "CURRENT_TIMESTAMP", true))
                {
                    num |= 524288;
                }
                if (SchemaProvider.PropertyContainsItem("TIMEDATE_FUNCTIONS", "EXTRACT", true))
                {
                    num |= 1048576;
                }
                return num;
            }

            /// <summary>
            /// Builds the predicate mask by parsing SUPPORTED_OPERATORS into a set of normalized
            /// operator strings and testing that set for operator groups.
            /// </summary>
            private static int Get_SQL_SQL92_PREDICATES()
            {
                int num = 0;
                // A null result is treated as an empty operator list, so the method then returns
                // 0.
                string text = SchemaProvider.GetPropertyValue("SUPPORTED_OPERATORS");
                Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
                if (text != null)
                {
                    string[] array = text.Split(',');
                    for (int i = 0; i < array.Length; i++)
                    {
                        // Only leading and trailing spaces are removed and the text is
                        // upper-cased, so "is null" matches "IS NULL" but "IS  NULL" with two
                        // inner spaces does not. An empty item after a trailing comma becomes an
                        // empty key that no test looks for.
                        string text2 = array[i].Trim().ToUpper();
                        // Skipping keys that are already present keeps Dictionary.Add from
                        // throwing when the property repeats an operator.
                        if (!dictionary.ContainsKey(text2))
                        {
                            dictionary.Add(text2, value: true);
                        }
                    }
                }
                // Any one ordering operator sets 2048 and any one equality operator sets 4096; for
                // example "=, like, is null" sets 4096 | 512 | 4 = 4612.
                if (dictionary.ContainsKey(">") || dictionary.ContainsKey("<") || dictionary.ContainsKey(">=") || dictionary.ContainsKey("<="))
                {
                    num |= 2048;
                }
                if (dictionary.ContainsKey("<>") || dictionary.ContainsKey("!=") || dictionary.ContainsKey("="))
                {
                    num |= 4096;
                }
                if (dictionary.ContainsKey("EXISTS") || dictionary.ContainsKey("NOT EXISTS"))
                {
                    num |= 1;
                }
                if (dictionary.ContainsKey("IN") || dictionary.ContainsKey("NOT IN"))
                {
                    num |= 1024;
                }
                // IS NOT NULL and IS NULL are tested separately, setting 2 and 4, while the other
                // groups accept either the positive or the negated spelling.
                if (dictionary.ContainsKey("IS NOT NULL"))
                {
                    num |= 2;
                }
                if (dictionary.ContainsKey("IS NULL"))
                {
                    num |= 4;
                }
                if (dictionary.ContainsKey("LIKE") || dictionary.ContainsKey("NOT LIKE"))
                {
                    num |= 512;
                }
                if (dictionary.ContainsKey("ANY") || dictionary.ContainsKey("ALL"))
                {
                    num |= 8192;
                }
                // Returns only the bits whose operators were found; an operator that none of the
                // tests name adds nothing.
                return num;
            }

            /// <summary>
            /// Returns "Y" if either the LIMIT or the TOP property matches "YES", and "N"
            /// otherwise. This is stored as a string under the driver-specific EVDEFEN_LIMIT_TOP
            /// id.
            /// </summary>
            public string GetLimitOrTop()
            {
                // Matches only the value "YES" as tested by PropertyMatches; TOP is checked only
                // when LIMIT does not match.
                return (SchemaProvider.PropertyMatches("LIMIT", "YES") || SchemaProvider.PropertyMatches("TOP", "YES")) ? "Y" : "N";
            }
        }
}
