/*
 * Produces the sys_sqlinfo table, a NAME/VALUE list describing the connection's SQL capabilities
 * and settings. CreateRows builds it afresh on every JE call. The values come from WT feature
 * flags, from DDP-keyed reads through JJ, JW, jj, JV, WC and WN, and from strings returned by gg.
 * JE then narrows the rows when the criteria is a single gXY comparison whose H is a ghM, matching
 * one column either by LIKE pattern or by equality. Failures while filtering are rethrown as
 * RSBException with the original as inner exception.
 */
namespace dwo240f {
    using System;
    using MelmeTro;

    internal sealed class gWL : gVI {
        /// <summary>
        /// Positions of NAME and VALUE in O and in each row's JAL.
        /// </summary>
        public static readonly int M = 0;
        public static readonly int C = 1;

        /// <summary>
        /// bpk and u are parallel arrays. The flag at each index of bpk is tested with WT, and the
        /// entry at the same index of u is what gets listed, so both must keep the same length and
        /// order.
        /// </summary>
        public static readonly string[] bpk=new string[] { "avg" ,"count","max","min","sum","distinct","countdistinct"};
        public static readonly string[] u =
                new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT", "COUNTDISTINCT" };
		
        public gWL()
		:base("sys_sqlinfo")
        {
        }

        public override void Lg() {
            this.O = new DDW[2];
            this.O[M] = G(M, "NAME", 255);
            this.O[C] = G(C, "VALUE", 2000);
            base.Lg();
        }

        public override gEA<MelmeTro.RSBItem> JE(MD d, gZf f, DJu g) {
            fk connection = (fk)(((gVC)d).Af());
            connection.WA();
            gEA<MelmeTro.RSBItem> rows = CreateRows(connection);
            gXT criteria = f.uB();
            // Filtering happens only for a gXY whose H is a ghM and whose G and b are both
            // non-null. Any other criteria, including none, returns every row unfiltered.
            bool filterable = criteria is gXY;
            if (filterable) {
                gXY comparison = (gXY)(criteria);
                filterable = comparison.H() is ghM && comparison.G() != null && comparison.b() != null;
                if (filterable) {
                    try {
                        // c, G and the value from b().uP().e(null) are passed as FilterRows'
                        // column, comparison and value.
                        return FilterRows(comparison.c(), comparison.G(), comparison.b().uP().e(null), rows);
                    } catch (System.Exception ex) {
                        throw new MelmeTro.RSBException("", JED.d(ex), ex);
                    }
                }
            }
            return rows;
        }

        private gEA<MelmeTro.RSBItem> CreateRows(fk connection) {
            gEA<MelmeTro.RSBItem> rows = new gEA<MelmeTro.RSBItem>();
            DDW[] columns = U(this.O, null);
            JAC table = this.b(columns);
            // The aggs flag lists all seven aggregates at once. Otherwise each bpk flag is tested
            // and the matching u names are joined with ", ". For example, only count and max set
            // gives COUNT, MAX, and no flag set gives an empty value.
            if (connection.WT("aggs")) {
                rows.Add(this.CreateRow(table, "AGGREGATE_FUNCTIONS",  "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
            } else {
                var aggregates = new JqO();
                for (int index = 0; index < bpk.Length; ++index) {
                    if (connection.WT(bpk[index])) {
                        if (aggregates.i() > 0) {
                            aggregates.Pu(", ");
                        }
                        aggregates.Pu(u[index]);
                    }
                }
                rows.Add(this.CreateRow(table, "AGGREGATE_FUNCTIONS", aggregates.ToString()));
            }
            // This row depends only on the count flag, separately from the aggregate list above.
            rows.Add(this.CreateRow(table, "COUNT", connection.WT("count") ? "YES" : "NO"));
            rows.Add(this.CreateRow(table, "CREATE_TABLE", connection.WT("create") ? "CREATE_TABLE" : "NO"));
            // Quote characters fall back to [ and ] when given as the second argument of JJ.
            rows.Add(this.CreateRow(table, "IDENTIFIER_QUOTE_OPEN_CHAR", connection.JJ((DDP)67, "[")));
            rows.Add(this.CreateRow(table, "IDENTIFIER_QUOTE_CLOSE_CHAR", connection.JJ((DDP)66, "]")));
            var operators = new JqO();
            // A null result from GetSupportedOperators leaves SUPPORTED_OPERATORS empty. Otherwise
            // the names are joined with ", ".
            if (GetSupportedOperators() != null) {
                string[] supported = GetSupportedOperators();
                for (int index = 0; index < supported.Length; ++index) {
                    string name = supported[index];
                    if (operators.i() > 0) {
                        operators.Pu(", ");
                    }
                    operators.Pu(name);
                }
            }
            rows.Add(this.CreateRow(table, "SUPPORTED_OPERATORS", operators.ToString()));
            // Without groupby the row says NO. With it, groupbynorelation chooses NO_RELATION over
            // EQUALS_SELECT, and groupbycollate appends SQL_GB_COLLATE; groupby plus
            // groupbycollate alone gives EQUALS_SELECT, SQL_GB_COLLATE.
            string groupBy = "NO";
            if (connection.WT("groupby")) {
                groupBy = "";
                if (connection.WT("groupbynorelation")) {
                    groupBy = "NO_RELATION";
                } else {
                    groupBy = "EQUALS_SELECT";
                }
                if (connection.WT("groupbycollate")) {
                    groupBy += ", SQL_GB_COLLATE";
                }
            }
            rows.Add(this.CreateRow(table, "GROUP_BY", groupBy));
            string joins = "";
            // joins wins over joinsfull when both are set. With neither flag, OJ_CAPABILITIES and
            // OUTER_JOINS both say NO.
            if (connection.WT("joins")) {
                joins = "LEFT, RIGHT, FULL, INNER";
            } else {
                if (connection.WT("joinsfull")) {
                    joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
                }
            }
            rows.Add(this.CreateRow(table, "OJ_CAPABILITIES", ((connection.WT("joins") || connection.WT("joinsfull")) ? joins : "NO")));
            rows.Add(this.CreateRow(table, "OUTER_JOINS", ((connection.WT("joins") || connection.WT("joinsfull")) ? "YES" : "NO")));
            string subqueries = "";
            // subqueriesfull takes precedence over subqueries. With neither flag, joins stays
            // empty-equivalent here too and the SUBQUERIES row says NO.
            if (connection.WT("subqueriesfull")) {
                subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            } else {
                if (connection.WT("subqueries")) {
                    subqueries = "COMPARISON, EXISTS, IN";
                }
            }
            rows.Add(this.CreateRow(table, "SUBQUERIES", (LA.Gh(subqueries) ? "NO" : subqueries)));
            // Each function list is read from a DDP property and normalised by its Format method,
            // which substitutes a fixed default list when LA.Gh holds for the input.
            rows.Add(this.CreateRow(table, "STRING_FUNCTIONS", FormatStringFunctions(connection.jj((DDP)144))));
            rows.Add(this.CreateRow(table, "NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.jj((DDP)80))));
            rows.Add(this.CreateRow(table, "TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.jj((DDP)168))));
            rows.Add(this.CreateRow(table, "REPLICATION_SKIP_TABLES", connection.JJ((DDP)121, null)));
            rows.Add(this.CreateRow(table, "REPLICATION_TIMECHECK_COLUMNS", connection.JJ((DDP)118, null)));
            rows.Add(this.CreateRow(table, "IDENTIFIER_PATTERN", connection.JJ((DDP)68, null)));
            rows.Add(this.CreateRow(table, "SUPPORT_TRANSACTION", (connection.JW((DDP)162, false) ? "YES" : "NO")));
            // DIALECT is added only when WC returns something that is neither null nor a uu. That
            // value is then cast to string.
            var dialect = connection.WC((DDP)53);
            if (!(dialect == null || dialect is uu)) {
                rows.Add(this.CreateRow(table, "DIALECT", ((string)dialect)));
            }
            rows.Add(this.CreateRow(table, "KEY_PROPERTIES", connection.JJ((DDP)74, null)));
            rows.Add(this.CreateRow(table, "SUPPORTS_MULTIPLE_SCHEMAS", (connection.JW((DDP)159, false) ? "YES" : "NO")));
            rows.Add(this.CreateRow(table, "SUPPORTS_MULTIPLE_CATALOGS", (connection.JW((DDP)158, false) ? "YES" : "NO")));
            // Row names are upper-cased, so DataSyncVersion becomes DATASYNCVERSION, while the
            // gg.w lookup keeps the mixed-case key.
            rows.Add(this.CreateRow(table, "DataSyncVersion".ToUpper(), gg.w("DataSyncVersion")));
            rows.Add(this.CreateRow(table, "DataSyncCategory".ToUpper(), gg.w("DataSyncCategory")));
            rows.Add(this.CreateRow(table, "SUPPORTSENHANCEDSQL", HasEnhancedSql(connection) ? "true" : "false"));
            // YES when any one of bulkinsert, bulkupdate or bulkdelete is set.
            rows.Add(this.CreateRow(table, "SUPPORTS_BATCH_OPERATIONS", (((connection.WT("bulkinsert") || connection.WT("bulkupdate")) || connection.WT("bulkdelete")) ? "YES" : "NO")));
            rows.Add(this.CreateRow(table, "SQL_CAP", GetSqlCapabilities()));
            rows.Add(this.CreateRow(table, "APP_CFG", gg.w("AppCfg")));
            rows.Add(this.CreateRow(table, "PREFERRED_CACHE_OPTIONS", (string)connection.WN((DDP)92)));
            rows.Add(this.CreateRow(table, "ENABLE_EF_ADVANCED_QUERY", (connection.JW((DDP)56, false) ? "YES" : "NO")));
            rows.Add(this.CreateRow(table, "PSEUDO_COLUMNS", connection.JJ((DDP)98, null)));
            rows.Add(this.CreateRow(table, "MERGE_ALWAYS", (connection.JW((DDP)78, false) ? "true" : "false")));
            rows.Add(this.CreateRow(table, "REPLICATION_MIN_DATE_QUERY", connection.JJ((DDP)113, null)));
            rows.Add(this.CreateRow(table, "REPLICATION_MIN_FUNCTION", connection.JJ((DDP)114, null)));
            rows.Add(this.CreateRow(table, "REPLICATION_START_DATE", connection.JJ((DDP)115, null)));
            rows.Add(this.CreateRow(table, "REPLICATION_MAX_DATE_QUERY", connection.JJ((DDP)111, null)));
            rows.Add(this.CreateRow(table, "REPLICATION_MAX_FUNCTION", connection.JJ((DDP)112, null)));
            rows.Add(this.CreateRow(table, "IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.JJ((DDP)119, null)));
            rows.Add(this.CreateRow(table, "CHECKCACHE_USE_PARENTID", (connection.JW((DDP)46, false) ? "true" : "false")));
            string[] procedures = connection.JV((DDP)48, null);
            // Procedure names are joined through LA.NZ with ",". A null array gives an empty
            // value, but the row is still added.
            rows.Add(this.CreateRow(table, "CREATE_SCHEMA_PROCEDURES", (procedures != null) ? LA.NZ(",", procedures) : ""));
            rows.Add(this.CreateRow(table, "ALLOW_MULTIPLE_SCHEMAS", (connection.JW((DDP)5, false) ? "YES" : "NO")));
            rows.Add(this.CreateRow(table, "RealDB".ToUpper(), gg.w("RealDB")));
            // This JW call passes true where the other JW calls here pass false.
            rows.Add(this.CreateRow(table, "CACHE_METADATA_TABLES", (connection.JW((DDP)20, true) ? "true" : "false")));
            return rows;
        }

        /// <summary>
        /// Keeps a row only when its attribute named by column is non-null and matches. When JqD.t
        /// accepts comparison as LIKE, value goes through LA.jc and the match is tested with Ls.e.
        /// An exact "=" operator compares through JqD.t. Any other operator, and any row lacking
        /// the column, matches nothing.
        /// </summary>
        private static gEA<MelmeTro.RSBItem> FilterRows(string column, string comparison, string value, gEA<MelmeTro.RSBItem> rows) {
            gEA<MelmeTro.RSBItem> matches = new gEA<MelmeTro.RSBItem>();
            using (JAf<MelmeTro.RSBItem> enumerator = rows.H()) {
                while (enumerator.MoveNext()) {
                    MelmeTro.RSBItem row = enumerator.get_Current();
                    string actual = row.GetAttr(column);
                    if (actual != null) {
                        bool matched = false;
                        if (JqD.t(comparison, "LIKE")) {
                            matched = Ls.e(actual, LA.jc(value));
                        } else {
                            if (comparison.Equals("=")) {
                                matched = JqD.t(actual, value);
                            }
                        }
                        if (matched) {
                            matches.Add(row);
                        }
                    }
                }
            }
            return matches;
        }

        private MelmeTro.RSBItem CreateRow(JAC table, string name, string value) {
            // The JAL is sized and passed to y from table.Q() before NAME and VALUE are written by
            // position.
            var values = new JAL(table.Q());
            values.y(table.Q());
            values.o(M, name);
            values.o(C, value);
            MelmeTro.RSBItem row = new JWL(new JJY("", new JWq(false, table, values, null)), true);
            return row;
        }

        private static string[] GetSupportedOperators() {
            string[] operators = gg.k();
            return operators;
        }

        /// <summary>
        /// Each piece that LA.Nr gives for the input and ',' is trimmed, upper-cased and rejoined
        /// with "," and no space. For example, pieces " left " and "concat" give LEFT,CONCAT.
        /// </summary>
        private static string FormatStringFunctions(string functions) {
            if (!LA.Gh(functions)) {
                var result = new JqO();
                string[] names = LA.Nr(functions, ',');
                for (int index = 0; index < names.Length; ++index) {
                    string name = names[index];
                    string trimmed = name.Trim();
                    if (result.i() > 0) {
                        result.Pu(",");
                    }
                    result.Pu(trimmed.ToUpper());
                }
                return result.ToString();
            } else {
                return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            }
        }

        /// <summary>
        /// Same normalisation as FormatStringFunctions, with its own default list of numeric names.
        /// </summary>
        private static string FormatNumericFunctions(string functions) {
            if (!LA.Gh(functions)) {
                var result = new JqO();
                string[] names = LA.Nr(functions, ',');
                for (int index = 0; index < names.Length; ++index) {
                    string name = names[index];
                    string trimmed = name.Trim();
                    if (result.i() > 0) {
                        result.Pu(",");
                    }
                    result.Pu(trimmed.ToUpper());
                }
                return result.ToString();
            } else {
                return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            }
        }

        /// <summary>
        /// Same normalisation as FormatStringFunctions, with a four-name default list.
        /// </summary>
        private static string FormatTimeDateFunctions(string functions) {
            if (!LA.Gh(functions)) {
                var result = new JqO();
                string[] names = LA.Nr(functions, ',');
                for (int index = 0; index < names.Length; ++index) {
                    string name = names[index];
                    string trimmed = name.Trim();
                    if (result.i() > 0) {
                        result.Pu(",");
                    }
                    result.Pu(trimmed.ToUpper());
                }
                return result.ToString();
            } else {
                return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            }
        }

        /// <summary>
        /// Walks the chain from WA through DM and reports true if any node is a DTf. The walk ends
        /// when DM returns null or throws.
        /// </summary>
        private static bool HasEnhancedSql(fk connection) {
            bool found = false;
            MD node = connection.WA();
            while (node != null) {
                if (node is DTf) {
                    // found is only ever set to true, so the walk continues to the end of the
                    // chain after a match without changing the answer.
                    found = true;
                }
                try {
                    node = node.DM();
                } catch (System.Exception) {
                    // A throwing DM ends the walk but keeps any match already seen.
                    break;
                }
            }
            return found;
        }

        private static string GetSqlCapabilities() {
            string capabilities = gg.e();
            return capabilities;
        }
    }
}
