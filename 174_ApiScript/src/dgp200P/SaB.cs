/*
 * Builds a fixed table of capability entries, each pairing an SWP key with an SWJ value type and a
 * value, and answers lookups on it by key. The constructor fills the list in one pass through the
 * private Add. Several values are bitmasks computed at that moment by static helpers, which test a
 * list of names against fixed bit positions, so anything those helpers read is captured once per
 * instance. L scans the list for the first entry whose D() equals the key's integer value. The
 * internal static methods t, v, p, i and G build further masks, or a Y/N answer, from a Ql
 * settings object through its hr checks, and they never touch the instance list.
 */
using System.Collections.Generic;
using System;

using PfcDictionary = System.Collections.Generic.Dictionary<string, bool>;

namespace dgp200P {
  internal sealed class SaB {
    /// <summary>
    /// Entries in the order Add received them. Add creates the list on first use, so after the
    /// constructor has run it is never null.
    /// </summary>
    private List<SWM> items;

    /// <summary>
    /// Adds every entry in a fixed order, and L depends on that order: if a key were added twice,
    /// the earlier entry would win. The helper calls below run once per construction, so a later
    /// change to what they read does not reach an existing instance.
    /// </summary>
    public SaB() {
      Add(SWP.DbmsName, SWJ.String, d.Q);
      Add(SWP.DbmsVersion, SWJ.String, d.J);
      Add(SWP.ActiveEnvironments, SWJ.Short, 0);
      Add(SWP.AsyncMode, SWJ.Integer, 0);
      Add(SWP.BatchRowCount, SWJ.Integer, 0);
      Add(SWP.BatchSupport, SWJ.Integer, 0);
      Add(SWP.DriverHdesc, SWJ.Integer, 0);
      Add(SWP.DriverHlib, SWJ.Integer, 0);
      Add(SWP.DriverHstmt, SWJ.Integer, 0);
      Add(SWP.DriverName, SWJ.String, d.aca);
      Add(SWP.DriverOdbcVersion, SWJ.String, d.I);
      Add(SWP.DriverVersion, SWJ.String, d.V);
      Add(SWP.DynamicCursorAttributes1, SWJ.Integer, 0);
      Add(SWP.DynamicCursorAttributes2, SWJ.Integer, 0);
      Add(SWP.ForwardOnlyCursorAttributes1, SWJ.Integer, 1);
      Add(SWP.ForwardOnlyCursorAttributes2, SWJ.Integer, 0);
      Add(SWP.FileUsage, SWJ.Short, 0);
      Add(SWP.GetDataExtensions, SWJ.Integer, 15);
      Add(SWP.InfoSchemaViews, SWJ.Integer, 0);
      Add(SWP.KeysetCursorAttributes1, SWJ.Integer, 0);
      Add(SWP.KeysetCursorAttributes2, SWJ.Integer, 0);
      Add(SWP.MaxAsyncConcurrentStatements, SWJ.Integer, 0);
      Add(SWP.MaximumConcurrentActivities, SWJ.Short, 0);
      Add(SWP.MaximumDriverConnections, SWJ.Short, 0);
      Add(SWP.OdbcInterfaceConformance, SWJ.Integer, 1);
      Add(SWP.OdbcVersion, SWJ.String, d.n);
      Add(SWP.ParamArrayRowCounts, SWJ.Integer, 2);
      Add(SWP.ParamArraySelects, SWJ.Integer, 3);
      Add(SWP.RowUpdates, SWJ.String, "N");
      Add(SWP.SearchPatternEscape, SWJ.String, "\\");
      Add(SWP.StaticCursorAttributes1, SWJ.Integer, 0);
      Add(SWP.StaticCursorAttributes2, SWJ.Integer, 0);
      Add(SWP.AccessibleProcedures, SWJ.String, "N");
      Add(SWP.AccessibleTables, SWJ.String, "N");
      Add(SWP.BookmarkPersistence, SWJ.Integer, 0);
      Add(SWP.CollationSequence, SWJ.String, "");
      Add(SWP.ConcatNullBehavior, SWJ.Short, 0);
      Add(SWP.CursorCommitBehavior, SWJ.Short, 2);
      Add(SWP.CursorRollbackBehavior, SWJ.Short, 2);
      Add(SWP.CursorSensitivity, SWJ.Integer, 0);
      Add(SWP.DefaultTransactionIsolation, SWJ.Integer, 0);
      Add(SWP.DescribeParameter, SWJ.String, "N");
      Add(SWP.MultipleResultSets, SWJ.String, "N");
      Add(SWP.MultipleActiveTransactions, SWJ.String, "N");
      Add(SWP.NeedLongDataLength, SWJ.String, "N");
      Add(SWP.NullCollation, SWJ.Short, 4);
      Add(SWP.ScrollOptions, SWJ.Integer, 1);
      Add(SWP.TransactionCapable, SWJ.Short, 0);
      Add(SWP.TransactionIsolationOption, SWJ.Integer, 0);
      Add(SWP.AlterDomain, SWJ.Integer, 0);
      Add(SWP.AlterTable, SWJ.Integer, 39403);
      Add(SWP.CatalogLocation, SWJ.Short, 1);
      Add(SWP.CatalogNameSeparator, SWJ.String, ".");
      // Entries typed SWJ.Boolean carry the strings "Y" or "N" as their value, the same way the
      // String-typed ones do, not a bool.
      Add(SWP.ColumnAlias, SWJ.Boolean, "Y");
      Add(SWP.CorrelationName, SWJ.Short, 2);
      Add(SWP.CreateAssertion, SWJ.Integer, 0);
      Add(SWP.CreateCharacterSet, SWJ.Integer, 0);
      Add(SWP.CreateCollation, SWJ.Integer, 0);
      Add(SWP.CreateDomain, SWJ.Integer, 0);
      Add(SWP.CreateSchema, SWJ.Integer, 0);
      Add(SWP.CreateTable, SWJ.Integer, 1);
      Add(SWP.CreateTranslation, SWJ.Integer, 0);
      Add(SWP.DdlIndex, SWJ.Integer, 0);
      Add(SWP.DropAssertion, SWJ.Integer, 0);
      Add(SWP.DropCharacterSet, SWJ.Integer, 0);
      Add(SWP.DropCollation, SWJ.Integer, 0);
      Add(SWP.DropDomain, SWJ.Integer, 0);
      Add(SWP.DropSchema, SWJ.Integer, 0);
      Add(SWP.DropTable, SWJ.Integer, 1);
      Add(SWP.DropTranslation, SWJ.Integer, 0);
      Add(SWP.DropView, SWJ.Integer, 1);
      Add(SWP.ExpressionsInOrderBy, SWJ.Boolean, "N");
      Add(SWP.IdentifierCase, SWJ.Short, 4);
      Add(SWP.IndexKeywords, SWJ.Integer, 0);
      Add(SWP.InsertStatement, SWJ.Integer, 7);
      Add(SWP.Integrity, SWJ.Boolean, "N");
      Add(SWP.Keywords, SWJ.String, "");
      Add(SWP.LikeEscapeClause, SWJ.Boolean, "Y");
      Add(SWP.NonNullableColumns, SWJ.Short, 1);
      Add(SWP.SqlConformance, SWJ.Integer, 1);
      // The 7L literal boxes a long, while the other numeric entries box int or short values.
      // Anything that unboxes this value must expect a long.
      Add(SWP.DatetimeLiterals, SWJ.Integer, 7L);
      Add(SWP.OrderByColumnsInSelect, SWJ.Boolean, "Y");
      Add(SWP.OuterJoins, SWJ.Boolean, "Y");
      Add(SWP.Procedures, SWJ.Boolean, "Y");
      Add(SWP.QuotedIdentifierCase, SWJ.Short, 4);
      Add(SWP.SpecialCharacters, SWJ.String, "$");
      // GetUnionFlags yields 0, 1 or 3 depending on the union and unionall checks.
      Add(SWP.Union, SWJ.Integer, GetUnionFlags());
      Add(SWP.MaxBinaryLiteralLength, SWJ.Integer, 0);
      Add(SWP.MaximumCharLiteralLength, SWJ.Integer, 0);
      Add(SWP.MaximumColumnNameLength, SWJ.Short, 100);
      Add(SWP.MaximumColumnsInGroupBy, SWJ.Short, 0);
      Add(SWP.MaximumColumnsInIndex, SWJ.Short, 0);
      Add(SWP.MaximumColumnsInOrderBy, SWJ.Short, 0);
      Add(SWP.MaximumColumnsInSelect, SWJ.Short, 0);
      Add(SWP.MaximumColumnsInTable, SWJ.Short, 0);
      Add(SWP.MaximumCursorNameLength, SWJ.Short, 0);
      Add(SWP.MaximumIdentifierLength, SWJ.Short, 0);
      Add(SWP.MaximumIndexSize, SWJ.Integer, 0);
      Add(SWP.MaximumProcedureNameLength, SWJ.Short, 0);
      Add(SWP.MaximumRowSize, SWJ.Integer, 0);
      Add(SWP.MaximumRowSizeIncludesLong, SWJ.String, "N");
      Add(SWP.MaximumStatementLength, SWJ.Integer, 0);
      Add(SWP.MaximumTablesInSelect, SWJ.Short, 0);
      Add(SWP.MaximumUserNameLength, SWJ.Short, 0);
      Add(SWP.ConvertFunctions, SWJ.Integer, 2);
      // The helper calls from here on turn configured or default name lists into bitmasks at
      // construction time.
      Add(SWP.NumericFunctions, SWJ.Integer, GetNumericFunctionFlags());
      Add(SWP.StringFunctions, SWJ.Integer, GetStringFunctionFlags());
      Add(SWP.SystemFunctions, SWJ.Integer, GetSystemFunctionFlags());
      Add(SWP.TimedateAddIntervals, SWJ.Integer, GetTimeDateIntervalFlags());
      // Add and Diff intervals share one mask. GetTimeDateIntervalFlags always returns 511, so
      // both entries hold the same value.
      Add(SWP.TimedateDiffIntervals, SWJ.Integer, GetTimeDateIntervalFlags());
      Add(SWP.TimedateFunctions, SWJ.Integer, GetTimeDateFunctionFlags());
      Add(SWP.LockTypes, SWJ.Integer, 0);
      Add(SWP.OdbcApiConformance, SWJ.Short, 1);
      Add(SWP.OdbcSqlConformance, SWJ.Short, 1);
      Add(SWP.PosOperations, SWJ.Integer, 1);
      Add(SWP.PositionedStatements, SWJ.Integer, 0);
      Add(SWP.ScrollConcurrency, SWJ.Integer, 1);
      Add(SWP.StaticSensitivity, SWJ.Integer, 0);
      Add(SWP.Sql92DatetimeFunctions, SWJ.Integer, GetSql92DatetimeFunctionFlags());
      Add(SWP.Sql92ForeignKeyDeleteRule, SWJ.Integer, 0);
      Add(SWP.Sql92ForeignKeyUpdateRule, SWJ.Integer, 0);
      Add(SWP.Sql92Grant, SWJ.Integer, 0);
      Add(SWP.Sql92NumericValueFunctions, SWJ.Integer, GetSql92NumericValueFunctionFlags());
      Add(SWP.Sql92Predicates, SWJ.Integer, GetSql92PredicateFlags());
      Add(SWP.Sql92RelationalJoinOperators, SWJ.Integer, 858);
      Add(SWP.Sql92Revoke, SWJ.Integer, 0);
      Add(SWP.Sql92RowValueConstructor, SWJ.Integer, 0);
      Add(SWP.Sql92StringFunctions, SWJ.Integer, GetSql92StringFunctionFlags());
      Add(SWP.Sql92ValueExpressions, SWJ.Integer, GetSql92ValueExpressionFlags());
      Add(SWP.DtcTransitionCost, SWJ.Integer, 0);
    }

    /// <summary>
    /// Linear search comparing each entry's D() with the enum cast to int. It returns null when no
    /// entry matches; the null check on items only matters if the list was never created.
    /// </summary>
    public SWM L(SWP infoType) {
      if (items == null) {
        return null;
      }

      for (var index = 0; index < items.Count; index++) {
        var item = items[index];
        if (item.D() == (int)infoType) {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Wraps the key as an int, so SWM stores and compares plain integers rather than the SWP enum.
    /// </summary>
    private void Add(SWP infoType, SWJ valueType, object value) {
      if (items == null) {
        items = new List<SWM>();
      }
      items.Add(new SWM((int)infoType, valueType, value));
    }

    /// <summary>
    /// With hr("aggs") the six names give 1|2|4|8|16|32 = 63. With hr("aggsfull") all seven bits
    /// are forced, giving 127 whether or not "aggs" was set. With neither, the empty array leaves
    /// 0.
    /// </summary>
    internal static int t(Ql settings) {
      var names = new string[0];
      if (settings.hr("aggs")) {
        names = ("AVG,COUNT,MAX,MIN,SUM,DISTINCT").Split(',');
      }

      var flags = 0;
      if (Contains(names, "AVG")) {
        flags |= 1;
      }
      if (Contains(names, "COUNT")) {
        flags |= 2;
      }
      if (Contains(names, "MAX")) {
        flags |= 4;
      }
      if (Contains(names, "MIN")) {
        flags |= 8;
      }
      if (Contains(names, "SUM")) {
        flags |= 16;
      }
      if (Contains(names, "DISTINCT")) {
        flags |= 32;
      }
      // Sets bits directly instead of through names, and adds bit 64, which no name in the list
      // maps to.
      if (settings.hr("aggsfull")) {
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
    /// Only builds names when hr("groupby") is true, so without it the result is 0 no matter what
    /// the other group-by settings say.
    /// </summary>
    internal static int v(Ql settings) {
      var list = new System.Collections.ArrayList();
      if (settings.hr("groupby")) {
        // The two relation names are exclusive: "groupbynorelation" takes precedence and
        // EQUALS_SELECT is then not added.
        if (settings.hr("groupbynorelation")) {
          list.Add("NO_RELATION");
        }
        else {
          list.Add("EQUALS_SELECT");
        }

        // The name added here must match the "COLLATE" check below, which sets bit 4.
        if (settings.hr("groupbycollate")) {
          list.Add("COLLATE");
        }
      }

      var names = (string[])list.ToArray(typeof(string));

      var flags = 0;
      if (Contains(names, "COLLATE")) {
        flags |= 4;
      }
      if (Contains(names, "CONTAINS_SELECT")) {
        flags |= 2;
      }
      if (Contains(names, "EQUALS_SELECT")) {
        flags |= 1;
      }
      // NO_RELATION ORs in 3, covering bits 1 and 2 together. For example, groupby plus
      // groupbynorelation plus groupbycollate gives 4|3 = 7, while groupby alone gives 1.
      if (Contains(names, "NO_RELATION")) {
        flags |= 3;
      }

      return flags;
    }

    /// <summary>
    /// hr("joins") gives LEFT|RIGHT|FULL|INNER = 1+2+4+32 = 39. hr("joinsfull") adds 16 and 64 for
    /// 119.
    /// </summary>
    internal static int p(Ql settings) {
      var names = new string[0];
      if (settings.hr("joins")) {
        names = new[] { "LEFT", "RIGHT", "FULL", "INNER" };
      }
      else if (settings.hr("joinsfull")) {
        names = new[] { "LEFT", "RIGHT", "FULL", "INNER", "NOT_ORDERED", "ALL_COMPARISON_OPS" };
      }

      var flags = 0;
      if (Contains(names, "LEFT")) {
        flags |= 1;
      }
      if (Contains(names, "RIGHT")) {
        flags |= 2;
      }
      if (Contains(names, "FULL")) {
        flags |= 4;
      }
      if (Contains(names, "INNER")) {
        flags |= 32;
      }
      if (Contains(names, "NESTED")) {
        flags |= 8;
      }
      if (Contains(names, "NOT_ORDERED")) {
        flags |= 0x10;
      }
      if (Contains(names, "ALL_COMPARISON_OPS")) {
        flags |= 64;
      }

      return flags;
    }

    /// <summary>
    /// hr("subqueries") gives 1|2|4 = 7. hr("subqueriesfull") adds 16 and 8 for 31. As with joins,
    /// the first setting wins when both are set.
    /// </summary>
    internal static int i(Ql settings) {
      var names = new string[0];
      if (settings.hr("subqueries")) {
        names = new[] { "COMPARISON", "EXISTS", "IN" };
      }
      else if (settings.hr("subqueriesfull")) {
        names = new[] { "COMPARISON", "EXISTS", "IN", "CORRELATED_SUBQUERIES", "QUANTIFIED" };
      }

      var flags = 0;
      if (Contains(names, "CORRELATED_SUBQUERIES")) {
        flags |= 16;
      }
      if (Contains(names, "COMPARISON")) {
        flags |= 1;
      }
      if (Contains(names, "EXISTS")) {
        flags |= 2;
      }
      if (Contains(names, "IN")) {
        flags |= 4;
      }
      if (Contains(names, "QUANTIFIED")) {
        flags |= 8;
      }

      return flags;
    }

    /// <summary>
    /// unionall is only checked inside the union branch, so unionall alone yields 0. Both together
    /// yield 1|2 = 3.
    /// </summary>
    private static int GetUnionFlags() {
      var flags = 0;
      if (d.D("union")) {
        flags |= 1;
        if (d.D("unionall")) {
          flags |= 2;
        }
      }
      else {
        flags = 0;
      }

      return flags;
    }

    /// <summary>
    /// Names come from the configured comma-separated value split by NJ.VV, or from the built-in
    /// list when that value is null or empty. An empty setting therefore does not clear the mask.
    /// Each recognised name ORs in its own bit.
    /// </summary>
    private static int GetStringFunctionFlags() {
      string[] names;
      var configured = uYJ.L.L(laP.dpLiteralStringFunctionsIn);
      // Any non-empty configured value replaces the default list entirely instead of adding to it.
      if (!string.IsNullOrEmpty(configured)) {
        names = NJ.VV(configured, ",");
      }
      else {
        names = ("CONCAT,LEFT,LTRIM,LOCATE,LCASE,REPLACE,RIGHT,RTRIM,SUBSTRING,UCASE,ASCII,CHAR,SOUNDEX,SPACE")
          .Split(',');
      }

      int result;
      // How a name matches is decided by NJ.wP inside Contains, so whether "CHAR" also matches
      // "CHAR_LENGTH" depends on that call, not on this method.
      var flags = 0;
      if (Contains(names, "CONCAT")) {
        flags |= 1;
      }
      if (Contains(names, "INSERT")) {
        flags |= 2;
      }
      if (Contains(names, "LEFT")) {
        flags |= 4;
      }
      if (Contains(names, "LTRIM")) {
        flags |= 8;
      }
      if (Contains(names, "LENGTH")) {
        flags |= 16;
      }
      if (Contains(names, "LOCATE")) {
        flags |= 32;
      }
      if (Contains(names, "LCASE")) {
        flags |= 64;
      }
      if (Contains(names, "REPEAT")) {
        flags |= 128;
      }
      if (Contains(names, "REPLACE")) {
        flags |= 256;
      }
      if (Contains(names, "RIGHT")) {
        flags |= 512;
      }
      if (Contains(names, "RTRIM")) {
        flags |= 1024;
      }
      if (Contains(names, "SUBSTRING")) {
        flags |= 2048;
      }
      if (Contains(names, "UCASE")) {
        flags |= 4096;
      }
      if (Contains(names, "ASCII")) {
        flags |= 8192;
      }
      if (Contains(names, "CHAR")) {
        flags |= 16384;
      }
      if (Contains(names, "DIFFERENCE")) {
        flags |= 32768;
      }
      if (Contains(names, "LOCATE_2")) {
        flags |= 65536;
      }
      if (Contains(names, "SOUNDEX")) {
        flags |= 131072;
      }
      if (Contains(names, "SPACE")) {
        flags |= 262144;
      }
      if (Contains(names, "BIT_LENGTH")) {
        flags |= 524288;
      }
      if (Contains(names, "CHAR_LENGTH")) {
        flags |= 1048576;
      }
      if (Contains(names, "CHARACTER_LENGTH")) {
        flags |= 2097152;
      }
      if (Contains(names, "OCTET_LENGTH")) {
        flags |= 4194304;
      }
      if (Contains(names, "POSITION")) {
        flags |= 8388608;
      }

      result = flags;
      return result;
    }

    /// <summary>
    /// Unlike the string and numeric helpers, this one has no default list: with nothing configured
    /// the mask is 0. Only USERNAME, DATABASE and IFNULL are recognised, as bits 1, 2 and 4.
    /// </summary>
    private static int GetSystemFunctionFlags() {
      string[] names;

      var configured = uYJ.L.L(laP.dpLiteralSystemFunctionsIn);
      if (!string.IsNullOrEmpty(configured)) {
        names = NJ.VV(configured, ",");
      }
      else {
        names = new string[0];
      }

      var flags = 0;
      if (Contains(names, "USERNAME")) {
        flags |= 1;
      }
      if (Contains(names, "DATABASE")) {
        flags |= 2;
      }
      if (Contains(names, "IFNULL")) {
        flags |= 4;
      }

      return flags;
    }

    /// <summary>
    /// Same pattern as GetStringFunctionFlags: configured names replace the built-in list. When
    /// each name matches only its own check, the default list covers bits 1 through 4194304, giving
    /// 2^23 - 1 = 8388607. TRUNCATE (8388608) is absent from the defaults.
    /// </summary>
    private static int GetNumericFunctionFlags() {
      string[] names;
      
      var configured = uYJ.L.L(laP.NumericFunctionsIn);
      if (!string.IsNullOrEmpty(configured)) {
        names = NJ.VV(configured, ",");
      }
      else {
        names = new[] {
          "ABS","ACOS","ASIN","ATAN","ATAN2","CEILING","COS","COT","EXP","FLOOR","LOG",
          "MOD","SIGN","SIN","SQRT","TAN","PI","RAND","DEGREES","LOG10","POWER","RADIANS","ROUND"
        };
      }

      int flags;
      var result = 0;
      if (Contains(names, "ABS")) {
        result |= 1;
      }
      if (Contains(names, "ACOS")) {
        result |= 2;
      }
      if (Contains(names, "ASIN")) {
        result |= 4;
      }
      if (Contains(names, "ATAN")) {
        result |= 8;
      }
      if (Contains(names, "ATAN2")) {
        result |= 16;
      }
      if (Contains(names, "CEILING")) {
        result |= 32;
      }
      if (Contains(names, "COS")) {
        result |= 64;
      }
      if (Contains(names, "COT")) {
        result |= 128;
      }
      if (Contains(names, "EXP")) {
        result |= 256;
      }
      if (Contains(names, "FLOOR")) {
        result |= 512;
      }
      if (Contains(names, "LOG")) {
        result |= 1024;
      }
      if (Contains(names, "MOD")) {
        result |= 2048;
      }
      if (Contains(names, "SIGN")) {
        result |= 4096;
      }
      if (Contains(names, "SIN")) {
        result |= 8192;
      }
      if (Contains(names, "SQRT")) {
        result |= 16384;
      }
      if (Contains(names, "TAN")) {
        result |= 32768;
      }
      if (Contains(names, "PI")) {
        result |= 65536;
      }
      if (Contains(names, "RAND")) {
        result |= 131072;
      }
      if (Contains(names, "DEGREES")) {
        result |= 262144;
      }
      if (Contains(names, "LOG10")) {
        result |= 524288;
      }
      if (Contains(names, "POWER")) {
        result |= 1048576;
      }
      if (Contains(names, "RADIANS")) {
        result |= 2097152;
      }
      if (Contains(names, "ROUND")) {
        result |= 4194304;
      }
      if (Contains(names, "TRUNCATE")) {
        result |= 8388608;
      }

      flags = result;
      return flags;
    }

    /// <summary>
    /// Configured names replace the defaults. The default list sets
    /// 4+8+16+32+64+128+256+1024+2048+4096+8192+16384 = 32252. NOW, CURDATE and CURTIME (bits 1, 2
    /// and 512) are left clear unless configured.
    /// </summary>
    private static int GetTimeDateFunctionFlags() {
      var result = 0;

      string[] names;
      var configured = uYJ.L.L(laP.dpLiteralTimeDateFunctionsIn);
      if (!string.IsNullOrEmpty(configured)) {
        names = NJ.VV(configured, ",");
      }
      else {
        names = new[] {
          "DAYOFMONTH","DAYOFWEEK","DAYOFYEAR","MONTH","QUARTER",
          "WEEK","YEAR","HOUR","MINUTE","SECOND","TIMESTAMPADD","TIMESTAMPDIFF"
        };
      }

      if (Contains(names, "NOW")) {
        result |= 1;
      }

      if (Contains(names, "CURDATE")) {
        result |= 2;
      }

      if (Contains(names, "DAYOFMONTH")) {
        result |= 4;
      }

      if (Contains(names, "DAYOFWEEK")) {
        result |= 8;
      }

      if (Contains(names, "DAYOFYEAR")) {
        result |= 16;
      }

      if (Contains(names, "MONTH")) {
        result |= 32;
      }

      if (Contains(names, "QUARTER")) {
        result |= 64;
      }

      if (Contains(names, "WEEK")) {
        result |= 128;
      }

      if (Contains(names, "YEAR")) {
        result |= 256;
      }

      if (Contains(names, "CURTIME")) {
        result |= 512;
      }

      if (Contains(names, "HOUR")) {
        result |= 1024;
      }

      if (Contains(names, "MINUTE")) {
        result |= 2048;
      }

      if (Contains(names, "SECOND")) {
        result |= 4096;
      }

      if (Contains(names, "TIMESTAMPADD")) {
        result |= 8192;
      }

      if (Contains(names, "TIMESTAMPDIFF")) {
        result |= 16384;
      }

      if (Contains(names, "DAYNAME")) {
        result |= 32768;
      }

      if (Contains(names, "MONTHNAME")) {
        result |= 65536;
      }

      if (Contains(names, "CURRENT_DATE")) {
        result |= 131072;
      }

      if (Contains(names, "CURRENT_TIME")) {
        result |= 262144;
      }

      if (Contains(names, "CURRENT_TIMESTAMP")) {
        result |= 524288;
      }

      if (Contains(names, "EXTRACT")) {
        result |= 1048576;
      }

      return result;
    }

    /// <summary>
    /// Builds the mask from the operator strings returned by J.p(). A null or empty result leaves
    /// every bit clear and returns 0.
    /// </summary>
    private static int GetSql92PredicateFlags() {
      var result = 0;
      var operators = J.p();

      var known = new PfcDictionary();
      if (operators != null && operators.Length > 0) {
        foreach (var op in operators) {
          // Trimming and upper-casing let " like " and "LIKE" land on the same key. ToUpper uses
          // the current culture.
          var key = op.Trim().ToUpper();
          // The check guards Dictionary.Add, which throws on a duplicate key. Repeated operators
          // are simply ignored.
          if (!known.ContainsKey(key)) {
            known.Add(key, true);
          }
        }
      }

      // Several operators share one bit. For example, {" = ", "like"} becomes keys "=" and "LIKE",
      // giving 4096|512 = 4608.
      if (known.ContainsKey(">") || known.ContainsKey("<") || known.ContainsKey(">=") || known.ContainsKey("<=")) {
        result |= 2048;
      }

      if (known.ContainsKey("<>") || known.ContainsKey("!=") || known.ContainsKey("=")) {
        result |= 4096;
      }

      if (known.ContainsKey("EXISTS") || known.ContainsKey("NOT EXISTS")) {
        result |= 1;
      }

      if (known.ContainsKey("IN") || known.ContainsKey("NOT IN")) {
        result |= 1024;
      }

      if (known.ContainsKey("IS NOT NULL")) {
        result |= 2;
      }

      if (known.ContainsKey("IS NULL")) {
        result |= 4;
      }

      if (known.ContainsKey("LIKE") || known.ContainsKey("NOT LIKE")) {
        result |= 512;
      }

      if (known.ContainsKey("ANY") || known.ContainsKey("ALL")) {
        result |= 8192;
      }

      return result;
    }

    /// <summary>
    /// The name list is fixed in code, so the result depends only on how Contains matches. With
    /// CASE and CAST matching, it is 1|2 = 3.
    /// </summary>
    private static int GetSql92ValueExpressionFlags() {
      var result = 0;
      var names = new[] { "CASE", "CAST" };
      if (Contains(names, "CASE")) {
        result |= 1;
      }

      if (Contains(names, "CAST")) {
        result |= 2;
      }

      if (Contains(names, "COALESCE")) {
        result |= 4;
      }

      if (Contains(names, "NULLIF")) {
        result |= 8;
      }

      return result;
    }

    /// <summary>
    /// Fixed list of LOWER and UPPER, giving 2|4 = 6 when they match.
    /// </summary>
    private static int GetSql92StringFunctionFlags() {
      var names = new[] { "LOWER", "UPPER" };
      var result = 0;

      if (Contains(names, "CONVERT")) {
        result |= 1;
      }

      if (Contains(names, "LOWER")) {
        result |= 2;
      }

      if (Contains(names, "UPPER")) {
        result |= 4;
      }

      if (Contains(names, "SUBSTRING")) {
        result |= 8;
      }

      if (Contains(names, "TRANSLATE")) {
        result |= 16;
      }

      if (Contains(names, "TRIM")) {
        result |= 32;
      }

      // TRIM and TRIM_BOTH map to the same bit, so listing either one sets 32.
      if (Contains(names, "TRIM_BOTH")) {
        result |= 32;
      }

      if (Contains(names, "TRIM_LEADING")) {
        result |= 64;
      }

      if (Contains(names, "TRIM_TRAILING")) {
        result |= 128;
      }

      return result;
    }

    /// <summary>
    /// Fixed list giving CURRENT_DATE|CURRENT_TIMESTAMP = 1|4 = 5. Bit 2 stays clear.
    /// </summary>
    private static int GetSql92DatetimeFunctionFlags() {
      var names = new[] { "CURRENT_DATE", "CURRENT_TIMESTAMP" };
      var result = 0;

      if (Contains(names, "CURRENT_DATE")) {
        result |= 1;
      }

      if (Contains(names, "CURRENT_TIME")) {
        result |= 2;
      }

      if (Contains(names, "CURRENT_TIMESTAMP")) {
        result |= 4;
      }

      return result;
    }

    /// <summary>
    /// Fixed list giving CHAR_LENGTH|OCTET_LENGTH = 2|16 = 18.
    /// </summary>
    private static int GetSql92NumericValueFunctionFlags() {
      var result = 0;
      var names = new[] { "CHAR_LENGTH", "OCTET_LENGTH" };

      if (Contains(names, "BIT_LENGTH")) {
        result |= 1;
      }

      if (Contains(names, "CHAR_LENGTH")) {
        result |= 2;
      }

      if (Contains(names, "CHARACTER_LENGTH")) {
        result |= 4;
      }

      if (Contains(names, "EXTRACT")) {
        result |= 8;
      }

      if (Contains(names, "OCTET_LENGTH")) {
        result |= 16;
      }

      if (Contains(names, "POSITION")) {
        result |= 32;
      }

      return result;
    }

    /// <summary>
    /// Ignores all settings and sets the nine low bits, 1 through 256, for a constant 511.
    /// </summary>
    private static int GetTimeDateIntervalFlags() {
      var result = 0;
      result |= 1;
      result |= 2;
      result |= 4;
      result |= 8;
      result |= 16;
      result |= 32;
      result |= 64;
      result |= 128;
      result |= 256;
      return result;
    }

    /// <summary>
    /// Returns "Y" when either the "limit" or the "top" setting is on, and "N" otherwise.
    /// </summary>
    internal static string G(Ql settings) {
      var flag = settings.hr("limit") || settings.hr("top");
      var result = flag ? "Y" : "N";
      return result;
    }

    /// <summary>
    /// Returns on the first candidate that NJ.wP accepts. An empty array gives false, which is how
    /// an unset list ends up as a zero mask. Passing null would throw in the foreach.
    /// </summary>
    private static bool Contains(string[] names, string name) {
      foreach (var candidate in names) {
        if (NJ.wP(candidate, name)) {
          return true;
        }
      }
      return false;
    }
  }
}
