/*
 * Builds an in-memory table of driver information answers and looks them up by type. Each answer
 * pairs an ODBC info type code with a value kind and a value. The constructor fills the list in a
 * fixed order through Add, taking some values from ProductInfo and others from private helpers
 * that turn lists of function or feature names into bitmasks. Several of those helpers read a
 * comma-separated override from DriverConfig and fall back to a built-in list. Find scans the list
 * linearly, and the internal static helpers instead compute a mask or a Y/N string from a
 * ServerCapabilities object on each call, keeping no state.
 */
namespace EvdeFen.ODBCm.ApacheHive {
    /// <summary>
    /// Within this class only the constructor calls Add, so an instance's answers are fixed once
    /// construction finishes.
    /// </summary>
    internal sealed class DriverInfoTable {
        /// <summary>
        /// Stays null until the first Add. Entries keep insertion order, and that order decides
        /// which entry Find returns if an info type were ever added twice.
        /// </summary>
        private System.Collections.Generic.List<InfoValue> values;
        /// <summary>
        /// The DriverConfig, ProductInfo and SqlOperators lookups run here, once per instance. An
        /// instance therefore reflects their state at construction time, and later configuration
        /// changes need a new instance.
        /// </summary>
        public DriverInfoTable() {
            this.Add(OdbcInfoType.DbmsVer, InfoValueKind.String, ProductInfo.DbmsVersion);
            this.Add(OdbcInfoType.ActiveEnvironments, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.AsyncMode, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.BatchRowCount, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.BatchSupport, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DriverHdesc, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DriverHlib, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DriverHstmt, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DriverName, InfoValueKind.String, ProductInfo.DriverName);
            this.Add(OdbcInfoType.DriverOdbcVer, InfoValueKind.String, ProductInfo.DriverOdbcVersion);
            this.Add(OdbcInfoType.DriverVer, InfoValueKind.String, ProductInfo.DriverVersion);
            this.Add(OdbcInfoType.DynamicCursorAttributes1, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DynamicCursorAttributes2, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.ForwardOnlyCursorAttributes1, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.ForwardOnlyCursorAttributes2, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.FileUsage, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.GetDataExtensions, InfoValueKind.Integer, 15);
            this.Add(OdbcInfoType.InfoSchemaViews, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.KeysetCursorAttributes1, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.KeysetCursorAttributes2, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.MaxAsyncConcurrentStatements, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.MaxConcurrentActivities, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxDriverConnections, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.OdbcInterfaceConformance, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.OdbcVer, InfoValueKind.String, ProductInfo.OdbcVersion);
            this.Add(OdbcInfoType.ParamArrayRowCounts, InfoValueKind.Integer, 2);
            this.Add(OdbcInfoType.ParamArraySelects, InfoValueKind.Integer, 3);
            this.Add(OdbcInfoType.RowUpdates, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.SearchPatternEscape, InfoValueKind.String, "\\");
            this.Add(OdbcInfoType.StaticCursorAttributes1, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.StaticCursorAttributes2, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.AccessibleProcedures, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.AccessibleTables, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.BookmarkPersistence, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.CollationSeq, InfoValueKind.String, "");
            this.Add(OdbcInfoType.ConcatNullBehavior, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.CursorCommitBehavior, InfoValueKind.SmallInt, 2);
            this.Add(OdbcInfoType.CursorRollbackBehavior, InfoValueKind.SmallInt, 2);
            this.Add(OdbcInfoType.CursorSensitivity, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DescribeParameter, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.MultResultSets, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.MultipleActiveTxn, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.NeedLongDataLen, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.NullCollation, InfoValueKind.SmallInt, 4);
            this.Add(OdbcInfoType.ScrollOptions, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.TxnIsolationOption, InfoValueKind.Integer, 15);
            this.Add(OdbcInfoType.AlterDomain, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.AlterTable, InfoValueKind.Integer, 39403);
            this.Add(OdbcInfoType.CatalogLocation, InfoValueKind.SmallInt, 1);
            this.Add(OdbcInfoType.CatalogNameSeparator, InfoValueKind.String, ".");
            // Yes/no answers are split between the YesNo kind here and the String kind (as for
            // RowUpdates). The kind is passed unchanged into InfoValue, so changing it changes how
            // that entry is typed for readers.
            this.Add(OdbcInfoType.ColumnAlias, InfoValueKind.YesNo, "Y");
            this.Add(OdbcInfoType.CorrelationName, InfoValueKind.SmallInt, 2);
            this.Add(OdbcInfoType.CreateAssertion, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.CreateCharacterSet, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.CreateCollation, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.CreateDomain, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.CreateSchema, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.CreateTable, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.CreateTranslation, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DdlIndex, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DropAssertion, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DropCharacterSet, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DropCollation, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DropDomain, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DropSchema, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DropTable, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.DropTranslation, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.DropView, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.ExpressionsInOrderBy, InfoValueKind.YesNo, "N");
            this.Add(OdbcInfoType.IdentifierCase, InfoValueKind.SmallInt, 4);
            this.Add(OdbcInfoType.IndexKeywords, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.InsertStatement, InfoValueKind.Integer, 7);
            this.Add(OdbcInfoType.Integrity, InfoValueKind.YesNo, "N");
            this.Add(OdbcInfoType.Keywords, InfoValueKind.String, "");
            this.Add(OdbcInfoType.LikeEscapeClause, InfoValueKind.YesNo, "Y");
            this.Add(OdbcInfoType.NonNullableColumns, InfoValueKind.SmallInt, 1);
            this.Add(OdbcInfoType.SqlConformance, InfoValueKind.Integer, 1);
            // The value is the long literal 7L, so it is boxed as Int64, while the other Integer
            // entries box Int32 literals. Code that unboxes the stored object must allow for that.
            this.Add(OdbcInfoType.DatetimeLiterals, InfoValueKind.Integer, 7L);
            this.Add(OdbcInfoType.OrderByColumnsInSelect, InfoValueKind.YesNo, "Y");
            this.Add(OdbcInfoType.OuterJoins, InfoValueKind.YesNo, "Y");
            this.Add(OdbcInfoType.Procedures, InfoValueKind.YesNo, "Y");
            this.Add(OdbcInfoType.QuotedIdentifierCase, InfoValueKind.SmallInt, 4);
            this.Add(OdbcInfoType.SpecialCharacters, InfoValueKind.String, "$");
            // Computed from ProductInfo features rather than fixed; see GetUnionSupport for the
            // possible results 0, 1 and 3.
            this.Add(OdbcInfoType.Union, InfoValueKind.Integer, GetUnionSupport());
            this.Add(OdbcInfoType.MaxBinaryLiteralLen, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.MaxCharLiteralLen, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.MaxColumnsInGroupBy, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxColumnsInIndex, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxColumnsInOrderBy, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxColumnsInSelect, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxColumnsInTable, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxCursorNameLen, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxIdentifierLen, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxIndexSize, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.MaxProcedureNameLen, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxRowSize, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.MaxRowSizeIncludesLong, InfoValueKind.String, "N");
            this.Add(OdbcInfoType.MaxStatementLen, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.MaxTablesInSelect, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.MaxUserNameLen, InfoValueKind.SmallInt, 0);
            this.Add(OdbcInfoType.ConvertFunctions, InfoValueKind.Integer, 2);
            // These function masks start from DriverConfig overrides when set, otherwise from
            // built-in lists. Unconfigured, numeric gives 8388607, string 425837, system 0 and
            // time/date 32252.
            this.Add(OdbcInfoType.NumericFunctions, InfoValueKind.Integer, GetNumericFunctions());
            this.Add(OdbcInfoType.StringFunctions, InfoValueKind.Integer, GetStringFunctions());
            this.Add(OdbcInfoType.SystemFunctions, InfoValueKind.Integer, GetSystemFunctions());
            // Add and diff intervals share one helper, so both entries report the same mask, 511.
            this.Add(OdbcInfoType.TimedateAddIntervals, InfoValueKind.Integer, GetTimeDateIntervals());
            this.Add(OdbcInfoType.TimedateDiffIntervals, InfoValueKind.Integer, GetTimeDateIntervals());
            this.Add(OdbcInfoType.TimedateFunctions, InfoValueKind.Integer, GetTimeDateFunctions());
            this.Add(OdbcInfoType.LockTypes, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.OdbcApiConformance, InfoValueKind.SmallInt, 1);
            this.Add(OdbcInfoType.OdbcSqlConformance, InfoValueKind.SmallInt, 1);
            this.Add(OdbcInfoType.PosOperations, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.PositionedStatements, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.ScrollConcurrency, InfoValueKind.Integer, 1);
            this.Add(OdbcInfoType.StaticSensitivity, InfoValueKind.Integer, 0);
            // These SQL-92 helpers use fixed internal lists with no configuration hook: datetime
            // gives 5, numeric value 18, predicates depend on SqlOperators, string 6 and value
            // expressions 3.
            this.Add(OdbcInfoType.Sql92DatetimeFunctions, InfoValueKind.Integer, GetSql92DateTimeFunctions());
            this.Add(OdbcInfoType.Sql92ForeignKeyDeleteRule, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.Sql92ForeignKeyUpdateRule, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.Sql92Grant, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.Sql92NumericValueFunctions, InfoValueKind.Integer, GetSql92NumericValueFunctions());
            this.Add(OdbcInfoType.Sql92Predicates, InfoValueKind.Integer, GetSql92Predicates());
            this.Add(OdbcInfoType.Sql92RelationalJoinOperators, InfoValueKind.Integer, 858);
            this.Add(OdbcInfoType.Sql92Revoke, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.Sql92RowValueConstructor, InfoValueKind.Integer, 0);
            this.Add(OdbcInfoType.Sql92StringFunctions, InfoValueKind.Integer, GetSql92StringFunctions());
            this.Add(OdbcInfoType.Sql92ValueExpressions, InfoValueKind.Integer, GetSql92ValueExpressions());
            this.Add(OdbcInfoType.DtcTransitionCost, InfoValueKind.Integer, 0);
        }
        /// <summary>
        /// Compares each entry's GetInfoType with the enum cast to int and returns the first match.
        /// It returns null both when the list was never created and when no entry has that type, so
        /// callers must handle null.
        /// </summary>
        public InfoValue Find(OdbcInfoType infoType) {
            if (values != null) {
                for (int i = 0; i < values.Count; i++) {
                    InfoValue value = values[i];
                    if (value.GetInfoType() == (int)infoType) {
                        return value;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Creates the list lazily on first use and appends without checking for duplicates, so
        /// repeating an info type here would leave the later entry unreachable through Find.
        /// </summary>
        private void Add(OdbcInfoType infoType, InfoValueKind kind, object value) {
            if (values == null) {
                values = new System.Collections.Generic.List<InfoValue>();
            }
            values.Add(new InfoValue((int)infoType, kind, value));
        }
        /// <summary>
        /// Starts from an empty name list and fills it only under the "aggs" capability, then ORs
        /// one bit per recognized name. With "aggs" alone the result is 1+2+4+8+16+32 = 63, and
        /// with no capability it is 0.
        /// </summary>
        internal static int GetAggregateFunctions(ServerCapabilities capabilities) {
            string[] functions = new string[0];
            if (capabilities.HasCapability("aggs")) {
                functions = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT" };
            }
            int flags = 0;
            if (Contains(functions, "AVG")) {
                flags |= 1;
            }
            if (Contains(functions, "COUNT")) {
                flags |= 2;
            }
            if (Contains(functions, "MAX")) {
                flags |= 4;
            }
            if (Contains(functions, "MIN")) {
                flags |= 8;
            }
            if (Contains(functions, "SUM")) {
                flags |= 16;
            }
            if (Contains(functions, "DISTINCT")) {
                flags |= 32;
            }
            // "aggsfull" sets every bit the list can give plus 64, which no name maps to. So
            // "aggsfull" alone, or together with "aggs", yields 127.
            if (capabilities.HasCapability("aggsfull")) {
                flags |= 1;
                flags |= 2;
                flags |= 4;
                flags |= 8;
                flags |= 16;
                flags |= 32;
                flags |= 64;
            }
            return flags;
        }
        /// <summary>
        /// "groupby" must be present before any option is collected; without it the mask is 0. The
        /// names gather in an ArrayList that is converted to string[] so the shared Contains check
        /// can test them.
        /// </summary>
        internal static int GetGroupBy(ServerCapabilities capabilities) {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            if (capabilities.HasCapability("groupby")) {
                // The two relation options exclude each other: "groupbynorelation" picks
                // NO_RELATION, otherwise EQUALS_SELECT. Examples: "groupby" alone gives 1, with
                // "groupbycollate" it gives 5, and "groupby" plus "groupbynorelation" gives 3.
                if (capabilities.HasCapability("groupbynorelation")) {
                    list.Add("NO_RELATION");
                } else {
                    list.Add("EQUALS_SELECT");
                }
                if (capabilities.HasCapability("groupbycollate")) {
                    // The string added here must match the "COLLATE" check below, which sets
                    // bit 4.
                    list.Add("COLLATE");
                }
            }
            string[] options = (string[])list.ToArray(typeof(string));
            int flags = 0;
            if (Contains(options, "COLLATE")) {
                flags |= 4;
            }
            // CONTAINS_SELECT is never added to the list above, so bit 2 can come only from the
            // NO_RELATION case.
            if (Contains(options, "CONTAINS_SELECT")) {
                flags |= 2;
            }
            if (Contains(options, "EQUALS_SELECT")) {
                flags |= 1;
            }
            // The value 3 sets bits 1 and 2 together. With "groupbycollate" as well, the result is
            // 3|4 = 7.
            if (Contains(options, "NO_RELATION")) {
                flags |= 3;
            }
            return flags;
        }
        /// <summary>
        /// Builds the join name list from capabilities, then maps each name to a bit. "joins" gives
        /// 1+2+4+32 = 39. "joinsfull" alone adds NOT_ORDERED and ALL_COMPARISON_OPS for 39+16+64 =
        /// 119, and with neither capability the mask is 0.
        /// </summary>
        internal static int GetOuterJoinCapabilities(ServerCapabilities capabilities) {
            string[] joins = new string[0];
            if (capabilities.HasCapability("joins")) {
                joins = new string[] { "LEFT", "RIGHT", "FULL", "INNER" };
            } else if (capabilities.HasCapability("joinsfull")) {
                joins = new string[] { "LEFT", "RIGHT", "FULL", "INNER", "NOT_ORDERED", "ALL_COMPARISON_OPS" };
            }
            int flags = 0;
            if (Contains(joins, "LEFT")) {
                flags |= 1;
            }
            if (Contains(joins, "RIGHT")) {
                flags |= 2;
            }
            if (Contains(joins, "FULL")) {
                flags |= 4;
            }
            if (Contains(joins, "INNER")) {
                flags |= 32;
            }
            // NESTED is not in either array built above, so with these lists bit 8 stays clear.
            if (Contains(joins, "NESTED")) {
                flags |= 8;
            }
            if (Contains(joins, "NOT_ORDERED")) {
                flags |= 16;
            }
            if (Contains(joins, "ALL_COMPARISON_OPS")) {
                flags |= 64;
            }
            return flags;
        }
        /// <summary>
        /// "subqueries" gives COMPARISON, EXISTS and IN, so 1+2+4 = 7. "joinsfull"-style precedence
        /// applies here too: "subqueriesfull" is read only when "subqueries" is absent, adding
        /// CORRELATED_SUBQUERIES and QUANTIFIED for 7+16+8 = 31.
        /// </summary>
        internal static int GetSubqueries(ServerCapabilities capabilities) {
            string[] subqueries = new string[0];
            if (capabilities.HasCapability("subqueries")) {
                subqueries = new string[] { "COMPARISON", "EXISTS", "IN" };
            } else if (capabilities.HasCapability("subqueriesfull")) {
                subqueries = new string[] { "COMPARISON", "EXISTS", "IN", "CORRELATED_SUBQUERIES", "QUANTIFIED" };
            }
            int flags = 0;
            if (Contains(subqueries, "CORRELATED_SUBQUERIES")) {
                flags |= 16;
            }
            if (Contains(subqueries, "COMPARISON")) {
                flags |= 1;
            }
            if (Contains(subqueries, "EXISTS")) {
                flags |= 2;
            }
            if (Contains(subqueries, "IN")) {
                flags |= 4;
            }
            if (Contains(subqueries, "QUANTIFIED")) {
                flags |= 8;
            }
            return flags;
        }
        /// <summary>
        /// Bit 2 is set only inside the union branch, so "unionall" without "union" still gives 0.
        /// "union" alone gives 1, and both give 3.
        /// </summary>
        private static int GetUnionSupport() {
            int flags = 0;
            if (ProductInfo.HasFeature("union")) {
                flags |= 1;
                if (ProductInfo.HasFeature("unionall")) {
                    flags |= 2;
                }
            } else {
                flags = 0;
            }
            return flags;
        }
        /// <summary>
        /// Maps string function names to one bit each, from 1 up to 8388608. A non-empty configured
        /// value replaces the default list entirely; it is not merged with it.
        /// </summary>
        private static int GetStringFunctions() {
            string[] functions;
            string configured = DriverConfig.Instance.GetValue(DriverProperty.StringFunctions);
            if (!string.IsNullOrEmpty(configured)) {
                functions = StringHelper.Split(configured, ",");
            } else {
                functions = new string[] {
                    "CONCAT", "LEFT", "LTRIM", "LOCATE", "LCASE", "REPLACE", "RIGHT",
                    "RTRIM", "SUBSTRING", "UCASE", "ASCII", "CHAR", "SOUNDEX", "SPACE"
                };
            }
            // With the default list, CONCAT, LEFT, LTRIM, LOCATE, LCASE, REPLACE, RIGHT, RTRIM,
            // SUBSTRING, UCASE, ASCII, CHAR, SOUNDEX and SPACE match. Their bits sum to 425837,
            // and names such as INSERT, LENGTH or POSITION stay clear unless configured.
            int flags = 0;
            if (Contains(functions, "CONCAT")) {
                flags |= 1;
            }
            if (Contains(functions, "INSERT")) {
                flags |= 2;
            }
            if (Contains(functions, "LEFT")) {
                flags |= 4;
            }
            if (Contains(functions, "LTRIM")) {
                flags |= 8;
            }
            if (Contains(functions, "LENGTH")) {
                flags |= 16;
            }
            if (Contains(functions, "LOCATE")) {
                flags |= 32;
            }
            if (Contains(functions, "LCASE")) {
                flags |= 64;
            }
            if (Contains(functions, "REPEAT")) {
                flags |= 128;
            }
            if (Contains(functions, "REPLACE")) {
                flags |= 256;
            }
            if (Contains(functions, "RIGHT")) {
                flags |= 512;
            }
            if (Contains(functions, "RTRIM")) {
                flags |= 1024;
            }
            if (Contains(functions, "SUBSTRING")) {
                flags |= 2048;
            }
            if (Contains(functions, "UCASE")) {
                flags |= 4096;
            }
            if (Contains(functions, "ASCII")) {
                flags |= 8192;
            }
            if (Contains(functions, "CHAR")) {
                flags |= 16384;
            }
            if (Contains(functions, "DIFFERENCE")) {
                flags |= 32768;
            }
            if (Contains(functions, "LOCATE_2")) {
                flags |= 65536;
            }
            if (Contains(functions, "SOUNDEX")) {
                flags |= 131072;
            }
            if (Contains(functions, "SPACE")) {
                flags |= 262144;
            }
            if (Contains(functions, "BIT_LENGTH")) {
                flags |= 524288;
            }
            if (Contains(functions, "CHAR_LENGTH")) {
                flags |= 1048576;
            }
            if (Contains(functions, "CHARACTER_LENGTH")) {
                flags |= 2097152;
            }
            if (Contains(functions, "OCTET_LENGTH")) {
                flags |= 4194304;
            }
            if (Contains(functions, "POSITION")) {
                flags |= 8388608;
            }
            return flags;
        }
        /// <summary>
        /// Unlike the other configurable helpers, the fallback is an empty list, so without
        /// configuration the mask is 0. If the configured value splits into USERNAME and IFNULL,
        /// the result is 1|4 = 5, and unrecognized names add nothing.
        /// </summary>
        private static int GetSystemFunctions() {
            string[] functions;
            string configured = DriverConfig.Instance.GetValue(DriverProperty.SystemFunctions);
            if (!string.IsNullOrEmpty(configured)) {
                functions = StringHelper.Split(configured, ",");
            } else {
                functions = new string[0];
            }
            int flags = 0;
            if (Contains(functions, "USERNAME")) {
                flags |= 1;
            }
            if (Contains(functions, "DATABASE")) {
                flags |= 2;
            }
            if (Contains(functions, "IFNULL")) {
                flags |= 4;
            }
            return flags;
        }
        /// <summary>
        /// The default list holds 23 names that map to bits 1 through 4194304, covering every bit
        /// from 2^0 to 2^22, so the unconfigured mask is 8388607.
        /// </summary>
        private static int GetNumericFunctions() {
            string[] functions;
            string configured = DriverConfig.Instance.GetValue(DriverProperty.NumericFunctions);
            if (!string.IsNullOrEmpty(configured)) {
                functions = StringHelper.Split(configured, ",");
            } else {
                functions = new string[] {
                    "ABS", "ACOS", "ASIN", "ATAN", "ATAN2", "CEILING", "COS", "COT",
                    "EXP", "FLOOR", "LOG", "MOD", "SIGN", "SIN", "SQRT", "TAN",
                    "PI", "RAND", "DEGREES", "LOG10", "POWER", "RADIANS", "ROUND"
                };
            }
            int flags = 0;
            if (Contains(functions, "ABS")) {
                flags |= 1;
            }
            if (Contains(functions, "ACOS")) {
                flags |= 2;
            }
            if (Contains(functions, "ASIN")) {
                flags |= 4;
            }
            if (Contains(functions, "ATAN")) {
                flags |= 8;
            }
            if (Contains(functions, "ATAN2")) {
                flags |= 16;
            }
            if (Contains(functions, "CEILING")) {
                flags |= 32;
            }
            if (Contains(functions, "COS")) {
                flags |= 64;
            }
            if (Contains(functions, "COT")) {
                flags |= 128;
            }
            if (Contains(functions, "EXP")) {
                flags |= 256;
            }
            if (Contains(functions, "FLOOR")) {
                flags |= 512;
            }
            if (Contains(functions, "LOG")) {
                flags |= 1024;
            }
            if (Contains(functions, "MOD")) {
                flags |= 2048;
            }
            if (Contains(functions, "SIGN")) {
                flags |= 4096;
            }
            if (Contains(functions, "SIN")) {
                flags |= 8192;
            }
            if (Contains(functions, "SQRT")) {
                flags |= 16384;
            }
            if (Contains(functions, "TAN")) {
                flags |= 32768;
            }
            if (Contains(functions, "PI")) {
                flags |= 65536;
            }
            if (Contains(functions, "RAND")) {
                flags |= 131072;
            }
            if (Contains(functions, "DEGREES")) {
                flags |= 262144;
            }
            if (Contains(functions, "LOG10")) {
                flags |= 524288;
            }
            if (Contains(functions, "POWER")) {
                flags |= 1048576;
            }
            if (Contains(functions, "RADIANS")) {
                flags |= 2097152;
            }
            if (Contains(functions, "ROUND")) {
                flags |= 4194304;
            }
            // TRUNCATE is not in the default list, so bit 8388608 appears only when configuration
            // names it.
            if (Contains(functions, "TRUNCATE")) {
                flags |= 8388608;
            }
            return flags;
        }
        /// <summary>
        /// Same pattern as the string and numeric helpers: a non-empty configured list replaces the
        /// defaults, and each recognized name ORs in one bit.
        /// </summary>
        private static int GetTimeDateFunctions() {
            int flags = 0;
            string[] functions;
            string configured = DriverConfig.Instance.GetValue(DriverProperty.TimeDateFunctions);
            if (!string.IsNullOrEmpty(configured)) {
                functions = StringHelper.Split(configured, ",");
            } else {
                functions = new string[] {
                    "DAYOFMONTH", "DAYOFWEEK", "DAYOFYEAR", "MONTH", "QUARTER", "WEEK",
                    "YEAR", "HOUR", "MINUTE", "SECOND", "TIMESTAMPADD", "TIMESTAMPDIFF"
                };
            }
            // NOW, CURDATE, CURTIME and the CURRENT_* and name functions are absent from the
            // default list. The default therefore sums only the day, month, quarter, week, year,
            // hour, minute, second and TIMESTAMPADD/DIFF bits: 508 + 7168 + 8192 + 16384 = 32252.
            if (Contains(functions, "NOW")) {
                flags |= 1;
            }
            if (Contains(functions, "CURDATE")) {
                flags |= 2;
            }
            if (Contains(functions, "DAYOFMONTH")) {
                flags |= 4;
            }
            if (Contains(functions, "DAYOFWEEK")) {
                flags |= 8;
            }
            if (Contains(functions, "DAYOFYEAR")) {
                flags |= 16;
            }
            if (Contains(functions, "MONTH")) {
                flags |= 32;
            }
            if (Contains(functions, "QUARTER")) {
                flags |= 64;
            }
            if (Contains(functions, "WEEK")) {
                flags |= 128;
            }
            if (Contains(functions, "YEAR")) {
                flags |= 256;
            }
            if (Contains(functions, "CURTIME")) {
                flags |= 512;
            }
            if (Contains(functions, "HOUR")) {
                flags |= 1024;
            }
            if (Contains(functions, "MINUTE")) {
                flags |= 2048;
            }
            if (Contains(functions, "SECOND")) {
                flags |= 4096;
            }
            if (Contains(functions, "TIMESTAMPADD")) {
                flags |= 8192;
            }
            if (Contains(functions, "TIMESTAMPDIFF")) {
                flags |= 16384;
            }
            if (Contains(functions, "DAYNAME")) {
                flags |= 32768;
            }
            if (Contains(functions, "MONTHNAME")) {
                flags |= 65536;
            }
            if (Contains(functions, "CURRENT_DATE")) {
                flags |= 131072;
            }
            if (Contains(functions, "CURRENT_TIME")) {
                flags |= 262144;
            }
            if (Contains(functions, "CURRENT_TIMESTAMP")) {
                flags |= 524288;
            }
            if (Contains(functions, "EXTRACT")) {
                flags |= 1048576;
            }
            return flags;
        }
        /// <summary>
        /// Builds its mask from the operator strings returned by SqlOperators rather than from a
        /// name list. A null or empty result leaves the set empty and the mask 0.
        /// </summary>
        private static int GetSql92Predicates() {
            int flags = 0;
            string[] operators = SqlOperators.GetSupported();
            System.Collections.Generic.Dictionary<string, bool> known = new System.Collections.Generic.Dictionary<string, bool>();
            if (operators != null && operators.Length > 0) {
                foreach (string op in operators) {
                    // Operators are trimmed and upper-cased before they are stored, so " like "
                    // and "LIKE" count as one key. Duplicates are dropped through the ContainsKey
                    // check instead of throwing from Dictionary.Add.
                    string key = op.Trim().ToUpper();
                    if (!known.ContainsKey(key)) {
                        known.Add(key, true);
                    }
                }
            }
            // Several operators can feed one bit, and any one member is enough. For example,
            // operators "=", "like" and " in " give 4096|512|1024 = 5632.
            if (known.ContainsKey(">") || known.ContainsKey("<") || known.ContainsKey(">=") || known.ContainsKey("<=")) {
                flags |= 2048;
            }
            if (known.ContainsKey("<>") || known.ContainsKey("!=") || known.ContainsKey("=")) {
                flags |= 4096;
            }
            if (known.ContainsKey("EXISTS") || known.ContainsKey("NOT EXISTS")) {
                flags |= 1;
            }
            if (known.ContainsKey("IN") || known.ContainsKey("NOT IN")) {
                flags |= 1024;
            }
            // IS NOT NULL and IS NULL set separate bits (2 and 4), so a source listing only one of
            // them reports only that bit.
            if (known.ContainsKey("IS NOT NULL")) {
                flags |= 2;
            }
            if (known.ContainsKey("IS NULL")) {
                flags |= 4;
            }
            if (known.ContainsKey("LIKE") || known.ContainsKey("NOT LIKE")) {
                flags |= 512;
            }
            if (known.ContainsKey("ANY") || known.ContainsKey("ALL")) {
                flags |= 8192;
            }
            return flags;
        }
        /// <summary>
        /// Fixed list of CASE and CAST only, so the result is 1|2 = 3; the COALESCE and NULLIF bits
        /// stay clear.
        /// </summary>
        private static int GetSql92ValueExpressions() {
            int flags = 0;
            string[] expressions = new string[] { "CASE", "CAST" };
            if (Contains(expressions, "CASE")) {
                flags |= 1;
            }
            if (Contains(expressions, "CAST")) {
                flags |= 2;
            }
            if (Contains(expressions, "COALESCE")) {
                flags |= 4;
            }
            if (Contains(expressions, "NULLIF")) {
                flags |= 8;
            }
            return flags;
        }
        /// <summary>
        /// Fixed list of LOWER and UPPER only, giving 2|4 = 6.
        /// </summary>
        private static int GetSql92StringFunctions() {
            string[] functions = new string[] { "LOWER", "UPPER" };
            int flags = 0;
            if (Contains(functions, "CONVERT")) {
                flags |= 1;
            }
            if (Contains(functions, "LOWER")) {
                flags |= 2;
            }
            if (Contains(functions, "UPPER")) {
                flags |= 4;
            }
            if (Contains(functions, "SUBSTRING")) {
                flags |= 8;
            }
            if (Contains(functions, "TRANSLATE")) {
                flags |= 16;
            }
            if (Contains(functions, "TRIM")) {
                flags |= 32;
            }
            // TRIM and TRIM_BOTH map to the same bit 32, so either name alone sets it.
            if (Contains(functions, "TRIM_BOTH")) {
                flags |= 32;
            }
            if (Contains(functions, "TRIM_LEADING")) {
                flags |= 64;
            }
            if (Contains(functions, "TRIM_TRAILING")) {
                flags |= 128;
            }
            return flags;
        }
        /// <summary>
        /// Fixed list without CURRENT_TIME, giving 1|4 = 5.
        /// </summary>
        private static int GetSql92DateTimeFunctions() {
            string[] functions = new string[] { "CURRENT_DATE", "CURRENT_TIMESTAMP" };
            int flags = 0;
            if (Contains(functions, "CURRENT_DATE")) {
                flags |= 1;
            }
            if (Contains(functions, "CURRENT_TIME")) {
                flags |= 2;
            }
            if (Contains(functions, "CURRENT_TIMESTAMP")) {
                flags |= 4;
            }
            return flags;
        }
        /// <summary>
        /// Fixed list of CHAR_LENGTH and OCTET_LENGTH, giving 2|16 = 18.
        /// </summary>
        private static int GetSql92NumericValueFunctions() {
            int flags = 0;
            string[] functions = new string[] { "CHAR_LENGTH", "OCTET_LENGTH" };
            if (Contains(functions, "BIT_LENGTH")) {
                flags |= 1;
            }
            if (Contains(functions, "CHAR_LENGTH")) {
                flags |= 2;
            }
            if (Contains(functions, "CHARACTER_LENGTH")) {
                flags |= 4;
            }
            if (Contains(functions, "EXTRACT")) {
                flags |= 8;
            }
            if (Contains(functions, "OCTET_LENGTH")) {
                flags |= 16;
            }
            if (Contains(functions, "POSITION")) {
                flags |= 32;
            }
            return flags;
        }
        /// <summary>
        /// Sets the nine lowest bits unconditionally, so the result is 2^9 - 1 = 511 and is both
        /// interval entries' value.
        /// </summary>
        private static int GetTimeDateIntervals() {
            int flags = 0;
            flags |= 1;
            flags |= 2;
            flags |= 4;
            flags |= 8;
            flags |= 16;
            flags |= 32;
            flags |= 64;
            flags |= 128;
            flags |= 256;
            return flags;
        }
        /// <summary>
        /// Either the "limit" or the "top" capability yields "Y", and neither yields "N".
        /// </summary>
        internal static string GetLimitSupport(ServerCapabilities capabilities) {
            bool supported = capabilities.HasCapability("limit") || capabilities.HasCapability("top");
            return supported ? "Y" : "N";
        }
        /// <summary>
        /// Returns true at the first element that StringHelper.AreEqual matches with the name. An
        /// empty array returns false, which is how the capability helpers produce 0 when no
        /// capability applies.
        /// </summary>
        private static bool Contains(string[] items, string name) {
            foreach (string item in items) {
                if (StringHelper.AreEqual(item, name)) {
                    return true;
                }
            }
            return false;
        }
    }
}
