/*
 * Reports sys_sqlinfo as NAME/VALUE rows describing the connection's capabilities and settings.
 * GetRows calls uu() on the connection and builds the fixed sequence of rows in BuildRows. It
 * narrows them with FilterRows under the same filter-shape test as sys_options. Most values come
 * from uq checks on keyword strings, from jd, jS, jj, uk, uS and VV option reads, or from n.O.
 * They are rendered as YES/NO, true/false or comma-separated lists.
 */
using System;
using System.Data.Common;




namespace App.Events {
  internal sealed class SqlInfoTable : JoA {

    public SqlInfoTable() : base("sys_sqlinfo") {
    }

    public override void DefineColumns() {
      this.bsw = new ColumnDescriptor[2];
      this.bsw[SqlInfoTable.NameColumn] = i(SqlInfoTable.NameColumn, "NAME", 255);
      this.bsw[SqlInfoTable.ValueColumn] = i(SqlInfoTable.ValueColumn, "VALUE", 2000);
      base.DefineColumns();
    }

    public override RecordList<qyA> GetRows(ConnectionHandle intf, JZW filter, CommandParameterSet info) {
      DataConnection sqlInterface = (DataConnection)((Jol)intf).WX();
      sqlInterface.uu();

      RecordList<qyA> list = BuildRows(sqlInterface);
      JUn filterNode = filter.NN();
      if (filterNode is JUt) {
        JUt sqlFilterNode = (JUt)filterNode;
        if (sqlFilterNode.RY() is JGV && sqlFilterNode.Rc() != null && sqlFilterNode.Rd() != null) {
          try {
            // Ru(), Rc() and the text from Rd() become column name, operator and value; any
            // exception while filtering is wrapped in a HiveException.
            return FilterRows(sqlFilterNode.Ru(), sqlFilterNode.Rc(), sqlFilterNode.Rd().Nh().pq(null), list);
          } catch (Exception e) {
            throw new HiveException("", qVS.o(e), e);
          }
        }
      }
      return list;
    }

    private RecordList<qyA> BuildRows(DataConnection sqlInterface) {
      RecordList<qyA> list = new RecordList<qyA>();

      ColumnDescriptor[] cols = r(bsw, null);
      UserInputStore sr = T(cols);

      // If uq passes for aggs, the whole fixed list is used. Otherwise only names whose lower-case
      // form passes uq are added, joined by a comma and space. For example, avg and sum passing
      // gives AVG, SUM, and none passing gives an empty string.
      if (sqlInterface.uq("aggs")) {
        list.Add(CreateRow(sr, "AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
      } else {
        qfn sb = new qfn();
        // Entry i of AggregateNamesUpper is printed for entry i of AggregateNamesLower, so both
        // arrays must keep the same order and length.
        for (int i = 0; i < AggregateNamesLower.Length; ++i) {
          if (sqlInterface.uq(AggregateNamesLower[i])) {
            if (sb.C() > 0) {
              sb.XY(", ");
            }

            sb.XY(AggregateNamesUpper[i]);
          }
        }
        list.Add(CreateRow(sr, "AGGREGATE_FUNCTIONS", sb.ToString()));
      }

      list.Add(CreateRow(sr, "COUNT", sqlInterface.uq("count") ? "YES" : "NO"));
      list.Add(CreateRow(sr, "CREATE_TABLE", sqlInterface.uq("create") ? "CREATE_TABLE" : "NO"));
      list.Add(CreateRow(sr, "IDENTIFIER_QUOTE_OPEN_CHAR", sqlInterface.jd(OptionKey.IdentifierQuoteOpenChar, "[")));
      list.Add(CreateRow(sr, "IDENTIFIER_QUOTE_CLOSE_CHAR", sqlInterface.jd(OptionKey.IdentifierQuoteCloseChar, "]")));

      qfn sbOp = new qfn();
      string[] ops = GetSupportedOperators();
      if (ops != null) {
        foreach (string strOp in ops) {
          if (sbOp.C() > 0) {
            sbOp.XY(", ");
          }

          sbOp.XY(strOp);
        }
      }
      list.Add(CreateRow(sr, "SUPPORTED_OPERATORS", sbOp.ToString()));

      // GROUP_BY is NO unless groupby passes. Then it is NO_RELATION or EQUALS_SELECT depending on
      // groupbynorelation. SQL_GB_COLLATE is appended when groupbycollate passes, e.g.
      // EQUALS_SELECT, SQL_GB_COLLATE.
      string hv = "NO";
      if (sqlInterface.uq("groupby")) {
        hv = "";

        if (sqlInterface.uq("groupbynorelation")) {
          hv = "NO_RELATION";
        } else {
          hv = "EQUALS_SELECT";
        }

        if (sqlInterface.uq("groupbycollate")) {
          hv += ", SQL_GB_COLLATE";
        }
      }
      list.Add(CreateRow(sr, "GROUP_BY", hv));

      // joins is tested before joinsfull, so if both pass, the LEFT, RIGHT, FULL, INNER list wins.
      // With neither, OJ_CAPABILITIES and OUTER_JOINS are both NO.
      string joins = "";
      if (sqlInterface.uq("joins")) {
        joins = "LEFT, RIGHT, FULL, INNER";
      } else if (sqlInterface.uq("joinsfull")) {
        joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
      }
      list.Add(CreateRow(sr, "OJ_CAPABILITIES", (sqlInterface.uq("joins") || sqlInterface.uq("joinsfull")) ? joins : "NO"));
      list.Add(CreateRow(sr, "OUTER_JOINS", (sqlInterface.uq("joins") || sqlInterface.uq("joinsfull")) ? "YES" : "NO"));

      // Here the fuller subqueriesfull is tested first. With neither passing, sq stays empty and
      // SUBQUERIES becomes NO through the gx check.
      string sq = "";
      if (sqlInterface.uq("subqueriesfull")) {
        sq = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
      } else if (sqlInterface.uq("subqueries")) {
        sq = "COMPARISON, EXISTS, IN";
      }
      list.Add(CreateRow(sr, "SUBQUERIES", KeywordValidator.gx(sq) ? "NO" : sq));

      // Each Format helper returns its own default list when gx holds for the VV text, and the
      // normalized text otherwise.
      list.Add(CreateRow(sr, "STRING_FUNCTIONS", FormatStringFunctions(sqlInterface.VV(OptionKey.StringFunctions))));
      list.Add(CreateRow(sr, "NUMERIC_FUNCTIONS", FormatNumericFunctions(sqlInterface.VV(OptionKey.NumericFunctions))));
      list.Add(CreateRow(sr, "TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(sqlInterface.VV(OptionKey.TimeDateFunctions))));

      list.Add(CreateRow(sr, "REPLICATION_SKIP_TABLES", sqlInterface.jd(OptionKey.ReplicationSkipTables, null)));
      list.Add(CreateRow(sr, "REPLICATION_TIMECHECK_COLUMNS", sqlInterface.jd(OptionKey.ReplicationTimecheckColumns, null)));
      list.Add(CreateRow(sr, "IDENTIFIER_PATTERN", sqlInterface.jd(OptionKey.IdentifierPattern, null)));

      list.Add(CreateRow(sr, "SUPPORT_TRANSACTION", sqlInterface.jS(OptionKey.SupportTransaction, false) ? "YES" : "NO"));

      // DIALECT is added only for a non-null value that is not a Transport, and that value is cast
      // to string. The number of rows can therefore differ between connections.
      object dia = sqlInterface.uk(OptionKey.Dialect);
      if (dia != null && !(dia is Transport)) {
        list.Add(CreateRow(sr, "DIALECT", (string) dia));
      }

      list.Add(CreateRow(sr, "KEY_PROPERTIES", sqlInterface.jd(OptionKey.KeyProperties, null)));
      list.Add(CreateRow(sr, "SUPPORTS_MULTIPLE_SCHEMAS", sqlInterface.jS(OptionKey.SupportsMultipleSchemas, false) ? "YES" : "NO"));
      list.Add(CreateRow(sr, "SUPPORTS_MULTIPLE_CATALOGS", sqlInterface.jS(OptionKey.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
      list.Add(CreateRow(sr, "DataSyncVersion".ToUpper(), n.O("DataSyncVersion")));
      list.Add(CreateRow(sr, "DataSyncCategory".ToUpper(), n.O("DataSyncCategory")));

      // True when a PagingStage appears anywhere in the handle chain that SupportsEnhancedSql
      // walks.
      list.Add(CreateRow(sr, "SUPPORTSENHANCEDSQL", SupportsEnhancedSql(sqlInterface) ? "true" : "false"));

      // Any one of bulkinsert, bulkupdate or bulkdelete passing uq is enough for YES.
      list.Add(CreateRow(sr, "SUPPORTS_BATCH_OPERATIONS", sqlInterface.uq("bulkinsert") || sqlInterface.uq("bulkupdate") || sqlInterface.uq("bulkdelete") ? "YES" : "NO"));

      list.Add(CreateRow(sr, "SQL_CAP", GetSqlCapabilities()));

      list.Add(CreateRow(sr, "APP_CFG", n.O("AppCfg")));
      list.Add(CreateRow(sr, "PREFERRED_CACHE_OPTIONS", (string) sqlInterface.uS(OptionKey.PreferredCacheOptions)));
      list.Add(CreateRow(sr, "ENABLE_EF_ADVANCED_QUERY", sqlInterface.jS(OptionKey.EnableEfAdvancedQuery, false) ? "YES" : "NO"));
      list.Add(CreateRow(sr, "PSEUDO_COLUMNS", sqlInterface.jd(OptionKey.PseudoColumns, null)));
      list.Add(CreateRow(sr, "MERGE_ALWAYS", sqlInterface.jS(OptionKey.MergeAlways, false) ? "true" : "false"));
      list.Add(CreateRow(sr, "REPLICATION_MIN_DATE_QUERY", sqlInterface.jd(OptionKey.ReplicationMinDateQuery, null)));
      list.Add(CreateRow(sr, "REPLICATION_MIN_FUNCTION", sqlInterface.jd(OptionKey.ReplicationMinFunction, null)));
      list.Add(CreateRow(sr, "REPLICATION_START_DATE", sqlInterface.jd(OptionKey.ReplicationStartDate, null)));
      list.Add(CreateRow(sr, "REPLICATION_MAX_DATE_QUERY", sqlInterface.jd(OptionKey.ReplicationMaxDateQuery, null)));
      list.Add(CreateRow(sr, "REPLICATION_MAX_FUNCTION", sqlInterface.jd(OptionKey.ReplicationMaxFunction, null)));
      list.Add(CreateRow(sr, "IGNORE_INTERVALS_ON_INITIAL_REPLICATE", sqlInterface.jd(OptionKey.IgnoreIntervalsOnInitialReplicate, null)));
      list.Add(CreateRow(sr, "CHECKCACHE_USE_PARENTID", sqlInterface.jS(OptionKey.CheckCacheUseParentId, false) ? "true" : "false"));
      // A null from jj gives an empty string. Otherwise the array is passed to KeywordValidator.Hv
      // with a comma.
      string[] SD = sqlInterface.jj(OptionKey.CreateSchemaProcedures, null);
      list.Add(CreateRow(sr, "CREATE_SCHEMA_PROCEDURES", SD != null ? KeywordValidator.Hv(",", SD) : ""));
      list.Add(CreateRow(sr, "ALLOW_MULTIPLE_SCHEMAS", sqlInterface.jS(OptionKey.AllowMultipleSchemas, false) ? "YES" : "NO"));
      list.Add(CreateRow(sr, "RealDB".ToUpper(), n.O("RealDB")));
      list.Add(CreateRow(sr, "CACHE_METADATA_TABLES", sqlInterface.jS(OptionKey.CacheMetadataTables, true) ? "true" : "false"));

      return list;
    }

    /// <summary>
    /// Same rule as in sys_options: only LIKE and = can keep a row, and rows with a null value in
    /// colName are always dropped.
    /// </summary>
    private static RecordList<qyA> FilterRows(string colName, string comp, string compVal, RecordList<qyA> list) {
      RecordList<qyA> ret = new RecordList<qyA>();
      foreach (qyA row in list) {
        string val = row.gq(colName);
        if (val != null) {
          bool matches = false;
          if (StringHelper.ct(comp, "LIKE")) {
            matches = VK.y(val, KeywordValidator.gj(compVal));
          } else if (comp.Equals("=")) {
            matches = StringHelper.ct(val, compVal);
          }
          if (matches) {
            ret.Add(row);
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Sized from sr.m(), with only NAME and VALUE set; val is stored as given, including null.
    /// </summary>
    private qyA CreateRow(UserInputStore sr, string key, string val) {
      qeK rec = new qeK(sr.m());
      rec.s(sr.m());
      rec.n(SqlInfoTable.NameColumn, key);
      rec.n(SqlInfoTable.ValueColumn, val);
      return new qyt(new qoy("", new qyn(false, sr, rec, null)), true);
    }

    private static string[] GetSupportedOperators() {
      return n.b();
    }

    /// <summary>
    /// Splits the text on commas with KeywordValidator.HX, then trims and upper-cases each part.
    /// The parts are rejoined with commas and no spaces, e.g. left, substring becomes
    /// LEFT,SUBSTRING. When gx holds for the input, the built-in list is returned instead. The
    /// numeric and time/date helpers below repeat these steps with their own defaults.
    /// </summary>
    private static string FormatStringFunctions(string functions) {
      string functionStr = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";

      if (!KeywordValidator.gx(functions)) {
        qfn sb = new qfn();

        foreach (string f in KeywordValidator.HX(functions, ',')) {
          string val = f.Trim();

          if (sb.C() > 0) {
            sb.XY(",");
          }
          sb.XY(val.ToUpper());
        }

        functionStr = sb.ToString();
      }

      return functionStr;
    }

    private static string FormatNumericFunctions(string functions) {
      string functionStr = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";

      if (!KeywordValidator.gx(functions)) {
        qfn sb = new qfn();

        foreach (string f in KeywordValidator.HX(functions, ',')) {
          string val = f.Trim();

          if (sb.C() > 0) {
            sb.XY(",");
          }
          sb.XY(val.ToUpper());
        }

        functionStr = sb.ToString();
      }

      return functionStr;
    }

    private static string FormatTimeDateFunctions(string functions) {
      string functionStr = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";

      if (!KeywordValidator.gx(functions)) {
        qfn sb = new qfn();

        foreach (string f in KeywordValidator.HX(functions, ',')) {
          string val = f.Trim();

          if (sb.C() > 0) {
            sb.XY(",");
          }
          sb.XY(val.ToUpper());
        }

        functionStr = sb.ToString();
      }

      return functionStr;
    }

    /// <summary>
    /// Starts at uu() and follows dq() from handle to handle. The flag is set on any PagingStage,
    /// and the walk continues past a match until the handle is null.
    /// </summary>
    private static bool SupportsEnhancedSql(DataConnection sqlInterface) {
      bool hasIntf = false;

      ConnectionHandle intf = sqlInterface.uu();
      while (intf != null) {
        if (intf is PagingStage) {
          hasIntf = true;
        }

        // An exception from dq() ends the walk at the current handle.
        try {
          intf = intf.dq();
        } catch (Exception) { break; }
      }

      return hasIntf;
    }

    private static string GetSqlCapabilities() {
      return n.A();
    }

    public static readonly int NameColumn = 0;
    public static readonly int ValueColumn = 1;

    /// <summary>
    /// Parallel arrays read at the same index by BuildRows; filled once in the static constructor.
    /// </summary>
    public static readonly string[] AggregateNamesLower;
    public static readonly string[] AggregateNamesUpper;

    static SqlInfoTable() {
      AggregateNamesLower = new string[] { "avg", "count", "max", "min", "sum", "distinct", "countdistinct" };
      AggregateNamesUpper = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT", "COUNTDISTINCT" };
    }
  }

}
