/*
 * Builds the sys_sqlinfo table of NAME/VALUE pairs that describe the connection's SQL features,
 * such as aggregates, operators, grouping, joins, subqueries, function lists, replication settings
 * and other flags. GetRows always builds the full list first with BuildInfoRows. Only when the
 * clause criteria is a single uag comparison on an IndexColumn that carries an operator and an
 * operand does it narrow that list with FilterRows; any other criteria returns every row. The
 * static constructor sets the index constants and the two parallel aggregate arrays before any
 * instance member runs.
 */
using System;

namespace GoogleDrive.Metadata
{
  sealed class SqlInfoTable : uuP
  {
    public static readonly int NameColumnIndex;
    public static readonly int ValueColumnIndex;
    public static readonly string[] AggregateFunctionKeys;
    public static readonly string[] AggregateFunctionLabels;
    public SqlInfoTable() : base("sys_sqlinfo")
    {
    }
    public override void BuildColumns()
    {
      dzp = 2;
      k = new ujL[0];
      dzo = new ColumnInfo[dzp + k.Length];
      // NAME and VALUE take positions 0 and 1, which the static constructor assigns.
      dzo[NameColumnIndex] = o(NameColumnIndex, "NAME", 255);
      dzo[ValueColumnIndex] = o(ValueColumnIndex, "VALUE", 2000);
      base.BuildColumns();
    }
    public override ChangeList<ChangeRow> GetRows(DatabaseConnection connection, ISqlClause clause, ExecutionOptions options)
    {
      FileConnection fileConnection = (FileConnection)((uuY)connection).Xc();
      ChangeList<ChangeRow> infoRows = BuildInfoRows(fileConnection);
      uaw criteria = clause.fL();
      if (criteria is uag)
      {
        uag comparison = (uag)criteria;
        // Filtering happens only when H() is an IndexColumn and s() and F() are non-null; the
        // operand text comes from F().fa().o(null).
        if (comparison.H() is IndexColumn && comparison.s() != null && comparison.F() != null)
        {
          ChangeList<ChangeRow> filtered;
          try
          {
            filtered = FilterRows(comparison.p(), comparison.s(), comparison.F().fa().o(null), infoRows);
          }
          catch (Exception ex)
          {
            // Any exception while filtering is rethrown as NotImplementedFeatureException, with
            // the original kept as the inner exception.
            throw new NotImplementedFeatureException("", jPR.q(ex), ex);
          }
          return filtered;
        }
      }
      return infoRows;
    }
    private ChangeList<ChangeRow> BuildInfoRows(FileConnection connection)
    {
      ChangeList<ChangeRow> rows = new ChangeList<ChangeRow>();
      // The single "aggs" flag lists all seven aggregates at once. Otherwise each aggregate is
      // listed only if its own flag is set, in the order of AggregateFunctionKeys. For example,
      // only "count" and "max" set gives "COUNT, MAX", and no flags set gives an empty string.
      if (connection.Bd("aggs"))
      {
        rows.Add(CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
      }
      else
      {
        CharBuffer aggregates = new CharBuffer();
        for (int i = 0; i < AggregateFunctionKeys.Length; i++)
        {
          if (connection.Bd(AggregateFunctionKeys[i]))
          {
            // The separator is added only once the buffer has content, so the list never starts
            // with a comma.
            if (aggregates.T() > 0)
            {
              aggregates.da(", ");
            }
            aggregates.da(AggregateFunctionLabels[i]);
          }
        }
        rows.Add(CreateRow("AGGREGATE_FUNCTIONS", aggregates.ToString()));
      }
      rows.Add(CreateRow("COUNT", (connection.Bd("count") ? "YES" : "NO")));
      rows.Add(CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.MQ(((uEd)57), "[")));
      rows.Add(CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.MQ(((uEd)56), "]")));
      CharBuffer operatorList = new CharBuffer();
      // A null operator array leaves SUPPORTED_OPERATORS as an empty string.
      if (GetSupportedOperators() != null)
      {
        string[] operators = GetSupportedOperators();
        for (int i = 0; i < operators.Length; i++)
        {
          string op = operators[i];
          if (operatorList.T() > 0)
          {
            operatorList.da(", ");
          }
          operatorList.da(op);
        }
      }
      rows.Add(CreateRow("SUPPORTED_OPERATORS", operatorList.ToString()));
      string groupBy = "NO";
      // GROUP_BY is NO unless "groupby" is set; it then becomes NO_RELATION or EQUALS_SELECT, with
      // ", SQL_GB_COLLATE" appended when "groupbycollate" is set, as in "EQUALS_SELECT,
      // SQL_GB_COLLATE".
      if (connection.Bd("groupby"))
      {
        groupBy = "";
        if (connection.Bd("groupbynorelation"))
        {
          groupBy = "NO_RELATION";
        }
        else
        {
          groupBy = "EQUALS_SELECT";
        }
        if (connection.Bd("groupbycollate"))
        {
          groupBy += ", SQL_GB_COLLATE";
        }
      }
      rows.Add(CreateRow("GROUP_BY", groupBy));
      string joinCapabilities = "";
      // "joins" is tested first, so when both flags are set the shorter LEFT, RIGHT, FULL, INNER
      // list is reported.
      if (connection.Bd("joins"))
      {
        joinCapabilities = "LEFT, RIGHT, FULL, INNER";
      }
      else if (connection.Bd("joinsfull"))
      {
        joinCapabilities = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
      }
      // Both join rows report NO when neither join flag is set.
      rows.Add(CreateRow("OJ_CAPABILITIES", (connection.Bd("joins") || connection.Bd("joinsfull") ? joinCapabilities : "NO")));
      rows.Add(CreateRow("OUTER_JOINS", (connection.Bd("joins") || connection.Bd("joinsfull") ? "YES" : "NO")));
      string subqueries = "";
      // "subqueriesfull" takes precedence over "subqueries", and with neither flag set the row
      // value becomes NO.
      if (connection.Bd("subqueriesfull"))
      {
        subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
      }
      else if (connection.Bd("subqueries"))
      {
        subqueries = "COMPARISON, EXISTS, IN";
      }
      rows.Add(CreateRow("SUBQUERIES", (ConnectionStringUtil.BU(subqueries) ? "NO" : subqueries)));
      // Each function row reformats the list from kv, or uses a built-in default list when BU
      // holds for it.
      rows.Add(CreateRow("STRING_FUNCTIONS", FormatStringFunctions(connection.kv((uEd)125))));
      rows.Add(CreateRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.kv((uEd)69))));
      rows.Add(CreateRow("TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.kv((uEd)144))));
      rows.Add(CreateRow("REPLICATION_SKIP_TABLES", connection.MQ((uEd)104, null)));
      rows.Add(CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.MQ((uEd)101, null)));
      rows.Add(CreateRow("IDENTIFIER_PATTERN", connection.MQ((uEd)58, null)));
      rows.Add(CreateRow("SUPPORT_TRANSACTION", (connection.Me((uEd)139, false) ? "YES" : "NO")));
      object dialect = connection.BG((uEd)44);
      // DIALECT is added only when a value exists and is not an OwnerContext, so the number of
      // rows can differ between connections.
      if (dialect != null && !(dialect is OwnerContext))
      {
        rows.Add(CreateRow("DIALECT", ((string)dialect)));
      }
      rows.Add(CreateRow("KEY_PROPERTIES", connection.MQ((uEd)62, null)));
      rows.Add(CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", (connection.Me((uEd)137, false) ? "YES" : "NO")));
      rows.Add(CreateRow("SUPPORTS_MULTIPLE_CATALOGS", (connection.Me((uEd)136, false) ? "YES" : "NO")));
      // Upper-casing gives the names DATASYNCVERSION and DATASYNCCATEGORY.
      rows.Add(CreateRow("DataSyncVersion".ToUpper(), ConnectionSettings.GetSettingValue("DataSyncVersion")));
      rows.Add(CreateRow("DataSyncCategory".ToUpper(), ConnectionSettings.GetSettingValue("DataSyncCategory")));
      rows.Add(CreateRow("SUPPORTSENHANCEDSQL", (SupportsEnhancedSql(connection) ? "true" : "false")));
      // Batch operations are YES when any of bulkinsert, bulkupdate or bulkdelete is set.
      rows.Add(CreateRow("SUPPORTS_BATCH_OPERATIONS", ((connection.Bd("bulkinsert") || connection.Bd("bulkupdate") || connection.Bd("bulkdelete")) ? "YES" : "NO")));
      rows.Add(CreateRow("SQL_CAP", GetSqlCapabilities()));
      rows.Add(CreateRow("PREFERRED_CACHE_OPTIONS", ((string)connection.Bf((uEd)79))));
      rows.Add(CreateRow("ENABLE_EF_ADVANCED_QUERY", (connection.Me((uEd)47, false) ? "YES" : "NO")));
      rows.Add(CreateRow("PSEUDO_COLUMNS", connection.MQ((uEd)83, null)));
      rows.Add(CreateRow("MERGE_ALWAYS", (connection.Me((uEd)66, false) ? "true" : "false")));
      rows.Add(CreateRow("REPLICATION_MIN_DATE_QUERY", connection.MQ((uEd)96, null)));
      rows.Add(CreateRow("REPLICATION_MIN_FUNCTION", connection.MQ((uEd)97, null)));
      rows.Add(CreateRow("REPLICATION_START_DATE", connection.MQ((uEd)98, null)));
      rows.Add(CreateRow("REPLICATION_MAX_DATE_QUERY", connection.MQ((uEd)94, null)));
      rows.Add(CreateRow("REPLICATION_MAX_FUNCTION", connection.MQ((uEd)95, null)));
      rows.Add(CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.MQ((uEd)102, null)));
      rows.Add(CreateRow("CHECKCACHE_USE_PARENTID", (connection.Me((uEd)37, false) ? "true" : "false")));
      string[] schemaProcedures = connection.Mw((uEd)39, null);
      // Schema procedure names are joined by Md with a comma, or the value is an empty string when
      // Mw returns null.
      rows.Add(CreateRow("CREATE_SCHEMA_PROCEDURES", (schemaProcedures != null ? ConnectionStringUtil.Md(",", schemaProcedures) : "")));
      rows.Add(CreateRow("ALLOW_MULTIPLE_SCHEMAS", (connection.Me((uEd)4, false) ? "YES" : "NO")));
      ChangeList<ChangeRow> result = rows;
      return result;
    }
    /// <summary>
    /// Keeps rows whose value in the named column is non-null and matches. The LIKE operator,
    /// tested with TextComparer.N, matches through CqP.j against the operand passed through hO. An
    /// "=" operator, tested with case-sensitive string.Equals, compares the value with
    /// TextComparer.N. Any other operator matches nothing, and the enumerator is disposed in every
    /// case.
    /// </summary>
    private static ChangeList<ChangeRow> FilterRows(string columnName, string op, string operand, ChangeList<ChangeRow> source)
    {
      ChangeList<ChangeRow> matches = new ChangeList<ChangeRow>();
      jXa<ChangeRow> enumerator = source.fI();
      try
      {
        while (enumerator.MoveNext())
        {
          ChangeRow row = enumerator.Current;
          string value = row.dU(columnName);
          if (value != null)
          {
            bool isMatch = false;
            if (TextComparer.N(op, "LIKE"))
            {
              isMatch = CqP.j(value, ConnectionStringUtil.hO(operand));
            }
            else if (op.Equals("="))
            {
              isMatch = TextComparer.N(value, operand);
            }
            if (isMatch)
            {
              matches.Add(row);
            }
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)(enumerator)).Dispose();
        }
      }
      ChangeList<ChangeRow> result = matches;
      return result;
    }
    /// <summary>
    /// Each info row holds only the name and value, at their fixed positions.
    /// </summary>
    private ChangeRow CreateRow(string name, string value)
    {
      jXu values = new jXu(dzo.Length);
      values.D(dzo.Length);
      values.V(NameColumnIndex, name);
      values.V(ValueColumnIndex, value);
      ChangeRow row = new jYC(new jMI("", new jRt(false, t, values, (jXu)null)), true);
      return row;
    }
    private static string[] GetSupportedOperators()
    {
      string[] operators = ConnectionSettings.GetOperators();
      return operators;
    }
    /// <summary>
    /// Takes the parts ML returns for a comma separator, trims and upper-cases each part, and
    /// rejoins them with bare commas, so "len, Upper" becomes "LEN,UPPER". When BU holds for the
    /// input, a fixed default list is returned.
    /// </summary>
    private static string FormatStringFunctions(string functions)
    {
      string result;
      if (!ConnectionStringUtil.BU(functions))
      {
        CharBuffer buffer = new CharBuffer();
        string[] parts = ConnectionStringUtil.ML(functions, ',');
        for (int i = 0; i < parts.Length; i++)
        {
          string part = parts[i];
          string trimmed = part.Trim();
          if (buffer.T() > 0)
          {
            buffer.da(",");
          }
          buffer.da(trimmed.ToUpper());
        }
        result = buffer.ToString();
      }
      else
      {
        result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
      }
      return result;
    }
    /// <summary>
    /// Same reformatting as FormatStringFunctions, with its own default numeric list.
    /// </summary>
    private static string FormatNumericFunctions(string functions)
    {
      string result;
      if (!ConnectionStringUtil.BU(functions))
      {
        CharBuffer buffer = new CharBuffer();
        string[] parts = ConnectionStringUtil.ML(functions, ',');
        for (int i = 0; i < parts.Length; i++)
        {
          string part = parts[i];
          string trimmed = part.Trim();
          if (buffer.T() > 0)
          {
            buffer.da(",");
          }
          buffer.da(trimmed.ToUpper());
        }
        result = buffer.ToString();
      }
      else
      {
        result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
      }
      return result;
    }
    /// <summary>
    /// Same reformatting as FormatStringFunctions, with a four-entry default date and time list.
    /// </summary>
    private static string FormatTimeDateFunctions(string functions)
    {
      string result;
      if (!ConnectionStringUtil.BU(functions))
      {
        CharBuffer buffer = new CharBuffer();
        string[] parts = ConnectionStringUtil.ML(functions, ',');
        for (int i = 0; i < parts.Length; i++)
        {
          string part = parts[i];
          string trimmed = part.Trim();
          if (buffer.T() > 0)
          {
            buffer.da(",");
          }
          buffer.da(trimmed.ToUpper());
        }
        result = buffer.ToString();
      }
      else
      {
        result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
      }
      return result;
    }
    /// <summary>
    /// Walks the chain that starts at nU() and continues through vy(), reporting true if any link
    /// is a jqt; the walk stops at the first null link.
    /// </summary>
    private static bool SupportsEnhancedSql(FileConnection connection)
    {
      bool enhanced = false;
      DatabaseConnection current = connection.nU();
      while (current != null)
      {
        if (current is jqt)
        {
          enhanced = true;
        }
        try
        {
          // An exception from vy ends the walk at the current link.
          current = current.vy();
        }
        catch (Exception)
        {
          current = null;
        }
      }
      bool result = enhanced;
      return result;
    }
    private static string GetSqlCapabilities()
    {
      string keywords = ConnectionSettings.GetKeywords();
      return keywords;
    }
    /// <summary>
    /// Runs before any instance member, so the index constants and both aggregate arrays are set
    /// before BuildColumns or BuildInfoRows read them.
    /// </summary>
    static SqlInfoTable()
    {
      NameColumnIndex = 0;
      ValueColumnIndex = 1;
      string[] names = new string[7];
      names[0] = "avg";
      names[1] = "count";
      names[2] = "max";
      names[3] = "min";
      names[4] = "sum";
      names[5] = "distinct";
      names[6] = "countdistinct";

      // AggregateFunctionKeys and AggregateFunctionLabels are parallel, so entry i of one pairs
      // with entry i of the other; both must keep the same length and order.
      AggregateFunctionKeys = names;
      names = new string[7];
      names[0] = "AVG";
      names[1] = "COUNT";
      names[2] = "MAX";
      names[3] = "MIN";
      names[4] = "SUM";
      names[5] = "DISTINCT";
      names[6] = "COUNTDISTINCT";

      AggregateFunctionLabels = names;
    }
  }
}
