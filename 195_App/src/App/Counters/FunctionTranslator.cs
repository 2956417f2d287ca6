/*
 * Translates function-call expressions into Couchbase N1QL text. A static table, Functions, is
 * filled once in the static constructor with ColumnMapping2 entries keyed by upper-case function
 * names. Each instance holds an N1qlTranslatorBase, whose su method renders argument values and
 * whose GetExpressionType method informs DATEADD. Translate lower-cases the call's name, returns
 * fixed text for current-time names, and otherwise walks an if/else chain where each branch checks
 * args.m() and builds the result in a QueryBuilder through AppendString, AppendNumber and
 * translator.su. Date-part names go through GetDatePartName and MapDatePart, and the table is
 * consulted in Translate only for its last IsKey branch.
 */
using System;

namespace App.Counters
{
  /// <summary>
  /// Every instance shares the static Functions table but renders arguments through its own
  /// translator, so one instance serves one N1qlTranslatorBase.
  /// </summary>
  class FunctionTranslator
  {
    /// <summary>
    /// Keys are upper-case and Translate looks them up with name.ToUpper(). The key and the name
    /// inside its ColumnMapping2 can differ, as with CEILING holding CEIL and CHARINDEX holding
    /// LOCATE.
    /// </summary>
    public static KeyIndex<string, ColumnMapping2> Functions = new KeyIndex<string, ColumnMapping2>();

    /// <summary>
    /// Runs once before the class is first used, so the table is complete before any Translate call
    /// reads it. The numeric arguments given to ColumnMapping2 are not read anywhere in this file.
    /// </summary>
    static FunctionTranslator()
    {
      //array functions
      Functions.g("ARRAY_AGG", new ColumnMapping2("ARRAY_AGG", 0x10, 1, 1));
      Functions.g("ARRAY_APPEND", new ColumnMapping2("ARRAY_APPEND", 0x10, 1, -1));
      Functions.g("ARRAY_AVG", new ColumnMapping2("ARRAY_AVG", 8, 1, 1));
      Functions.g("ARRAY_CONCAT", new ColumnMapping2("ARRAY_CONCAT", 0x10, 2, -1));
      Functions.g("ARRAY_CONTAINS", new ColumnMapping2("ARRAY_CONTAINS", 3, 2, 2));
      Functions.g("ARRAY_COUNT", new ColumnMapping2("ARRAY_COUNT", 11, 1, 1));
      Functions.g("ARRAY_DISTINCT", new ColumnMapping2("ARRAY_DISTINCT", 0x10, 1, 1));
      Functions.g("ARRAY_FLATTEN", new ColumnMapping2("ARRAY_FLATTEN", 0x10, 2, 2));
      Functions.g("ARRAY_IFNULL", new ColumnMapping2("ARRAY_IFNULL", -99, 1, 1));
      Functions.g("ARRAY_INSERT", new ColumnMapping2("ARRAY_INSERT", 0x10, 3, -1));
      Functions.g("ARRAY_INTERSECT", new ColumnMapping2("ARRAY_INTERSECT", 0x10, 2, -1));
      Functions.g("ARRAY_LENGTH", new ColumnMapping2("ARRAY_LENGTH", 11, 1, 1));
      Functions.g("ARRAY_MAX", new ColumnMapping2("ARRAY_MAX", -99, 1, 1));
      Functions.g("ARRAY_MIN", new ColumnMapping2("ARRAY_MIN", -99, 1, 1));
      Functions.g("ARRAY_POSITION", new ColumnMapping2("ARRAY_POSITION", 11, 2, 2));
      Functions.g("ARRAY_PREPEND", new ColumnMapping2("ARRAY_PREPEND", 0x10, 2, -1));
      Functions.g("ARRAY_PUT", new ColumnMapping2("ARRAY_PUT", 0x10, 2, -1));
      Functions.g("ARRAY_RANGE", new ColumnMapping2("ARRAY_RANGE", 0x10, 2, 3));
      Functions.g("ARRAY_REMOVE", new ColumnMapping2("ARRAY_REMOVE", 0x10, 2, -1));
      Functions.g("ARRAY_REPEAT", new ColumnMapping2("ARRAY_REPEAT", 0x10, 2, 2));
      Functions.g("ARRAY_REPLACE", new ColumnMapping2("ARRAY_REPLACE", 0x10, 3, 4));
      Functions.g("ARRAY_REVERSE", new ColumnMapping2("ARRAY_REVERSE", 0x10, 1, 1));
      Functions.g("ARRAY_SORT", new ColumnMapping2("ARRAY_SORT", 0x10, 1, 1));
      Functions.g("ARRAY_STAR", new ColumnMapping2("ARRAY_STAR", 0x10, 1, 1));
      Functions.g("ARRAY_SUM", new ColumnMapping2("ARRAY_SUM", 8, 1, 1));
      Functions.g("ARRAY_SYMDIFF", new ColumnMapping2("ARRAY_SYMDIFF", 0x10, 2, -1));
      Functions.g("ARRAY_SYMDIFFN", new ColumnMapping2("ARRAY_SYMDIFFN", 0x10, 2, -1));
      Functions.g("ARRAY_UNION", new ColumnMapping2("ARRAY_UNION", 0x10, 2, -1));
      //bit functions
      Functions.g("BITAND", new ColumnMapping2("BITAND", 11, 1, -1));
      Functions.g("BITCLEAR", new ColumnMapping2("BITCLEAR", 11, 2, 2));
      Functions.g("BITNOT", new ColumnMapping2("BITNOT", 11, 1, 1));
      Functions.g("BITOR", new ColumnMapping2("BITOR", 11, 2, -1));
      Functions.g("BITSET", new ColumnMapping2("BITSET", 11, 2, 2));
      Functions.g("BITSHIFT", new ColumnMapping2("BITSHIFT", 11, 3, 3));
      Functions.g("BITTEST", new ColumnMapping2("BITTEST", 3, 2, 3));
      Functions.g("BITXOR", new ColumnMapping2("BITXOR", 11, 2, -1));
      //comparison functions
      Functions.g("GREATEST", new ColumnMapping2("GREATEST", -99, 1, -1));
      Functions.g("LEAST", new ColumnMapping2("LEAST", -99, 1, -1));
      //conditional functions
      Functions.g("IFNULL", new ColumnMapping2("IFNULL", -99, 1, -1));
      Functions.g("IFMISSING", new ColumnMapping2("IFMISSING", -99, 1, -1));
      Functions.g("IFMISSINGORNULL", new ColumnMapping2("IFMISSINGORNULL", -99, 1, -1));
      Functions.g("MISSINGIF", new ColumnMapping2("MISSINGIF", -99, 1, -1));
      Functions.g("NULLIF", new ColumnMapping2("NULLIF", -99, 1, -1));
      //conditional functions for numbers
      Functions.g("IFINF", new ColumnMapping2("IFINF", 8, 1, -1));
      Functions.g("IFNAN", new ColumnMapping2("IFNAN", 8, 1, -1));
      Functions.g("IFNANORINF", new ColumnMapping2("IFNANORINF", 8, 1, -1));
      Functions.g("NANIF", new ColumnMapping2("NANIF", -99, 2, 2));
      Functions.g("NEGINFIF", new ColumnMapping2("NEGINFIF", -99, 2, 2));
      Functions.g("POSINFIF", new ColumnMapping2("POSINFIF", -99, 2, 2));
      //date/time functions
      Functions.g("CLOCK_LOCAL", new ColumnMapping2("CLOCK_LOCAL", 6, 0, 1).WithPosition(0));
      Functions.g("CLOCK_MILLIS", new ColumnMapping2("CLOCK_MILLIS", 6, 0, 1));
      Functions.g("CLOCK_STR", new ColumnMapping2("CLOCK_STR", 6, 0, 1).WithPosition(0));
      Functions.g("CLOCK_TZ", new ColumnMapping2("CLOCK_TZ", 6, 1, 2).WithPosition(1));
      Functions.g("CLOCK_UTC", new ColumnMapping2("CLOCK_UTC", 6, 0, 1).WithPosition(0));
      Functions.g("DATE_ADD_MILLIS", new ColumnMapping2("DATE_ADD_MILLIS", 11, 3, 3));
      Functions.g("DATE_ADD_STR", new ColumnMapping2("DATE_ADD_STR", 6, 3, 3));
      Functions.g("DATE_DIFF_MILLIS", new ColumnMapping2("DATE_DIFF_MILLIS", 11, 3, 3));
      Functions.g("DATE_DIFF_STR", new ColumnMapping2("DATE_DIFF_STR", 11, 3, 3));
      Functions.g("DATE_FORMAT_STR", new ColumnMapping2("DATE_FORMAT_STR", 6, 2, 2));
      Functions.g("DATE_PART_MILLIS", new ColumnMapping2("DATE_PART_MILLIS", 11, 2, 3));
      Functions.g("DATE_PART_STR", new ColumnMapping2("DATE_PART_STR", 11, 2, 2));
      Functions.g("DATE_RANGE_MILLIS", new ColumnMapping2("DATE_RANGE_MILLIS", 0x10, 3, 4));
      Functions.g("DATE_RANGE_STR", new ColumnMapping2("DATE_RANGE_STR", 0x10, 3, 4));
      Functions.g("DATE_TRUNC_MILLIS", new ColumnMapping2("DATE_TRUNC_MILLIS", 11, 2, 2));
      Functions.g("DATE_TRUNC_STR", new ColumnMapping2("DATE_TRUNC_STR", 6, 2, 2));
      Functions.g("DURATION_TO_STR", new ColumnMapping2("DURATION_TO_STR", 0x10, 1, 1));
      Functions.g("MILLIS", new ColumnMapping2("MILLIS", 11, 1, 1));
      Functions.g("MILLIS_TO_LOCAL", new ColumnMapping2("MILLIS_TO_LOCAL", 6, 1, 2).WithPosition(1));
      Functions.g("MILLIS_TO_STR", new ColumnMapping2("MILLIS_TO_STR", 6, 1, 2).WithPosition(1));
      Functions.g("MILLIS_TO_TZ", new ColumnMapping2("MILLIS_TO_TZ", 6, 2, 3).WithPosition(2));
      Functions.g("MILLIS_TO_UTC", new ColumnMapping2("MILLIS_TO_UTC", 6, 1, 2).WithPosition(1));
      Functions.g("MILLIS_TO_ZONE_NAME", new ColumnMapping2("MILLIS_TO_ZONE_NAME", 6, 2, 3).WithPosition(2));
      Functions.g("NOW_LOCAL", new ColumnMapping2("NOW_LOCAL", 6, 0, 1).WithPosition(0));
      Functions.g("NOW_MILLIS", new ColumnMapping2("NOW_MILLIS", 11, 0, 0));
      Functions.g("NOW_TZ", new ColumnMapping2("NOW_TZ", 6, 1, 2).WithPosition(1));
      Functions.g("NOW_STR", new ColumnMapping2("NOW_STR", 6, 0, 1).WithPosition(0));
      Functions.g("NOW_UTC", new ColumnMapping2("NOW_UTC", 6, 0, 1).WithPosition(0));
      Functions.g("STR_TO_DURATION", new ColumnMapping2("STR_TO_DURATION", 11, 1, 1));
      Functions.g("STR_TO_MILLIS", new ColumnMapping2("STR_TO_MILLIS", 11, 1, 1));
      Functions.g("STR_TO_TZ", new ColumnMapping2("STR_TO_TZ", 6, 2, 2));
      Functions.g("STR_TO_UTC", new ColumnMapping2("STR_TO_UTC", 6, 1, 1));
      Functions.g("STR_TO_ZONE_NAME", new ColumnMapping2("STR_TO_ZONE_NAME", 6, 2, 2));
      Functions.g("WEEKDAY_MILLIS", new ColumnMapping2("WEEKDAY_MILLIS", 0x10, 1, 2));
      Functions.g("WEEKDAY_STR", new ColumnMapping2("WEEKDAY_STR", 0x10, 1, 1));
      //document handling functions
      Functions.g("DECODE_JSON", new ColumnMapping2("DECODE_JSON", 0x10, 1, 1));
      Functions.g("ENCODE_JSON", new ColumnMapping2("ENCODE_JSON", 0x10, 1, 1));
      Functions.g("ENCODED_SIZE", new ColumnMapping2("ENCODED_SIZE", 11, 1, 1));
      Functions.g("POLY_LENGTH", new ColumnMapping2("POLY_LENGTH", 11, 1, 1));
      //encoding functions
      Functions.g("BASE64", new ColumnMapping2("BASE64", 0x10, 1, 1));
      Functions.g("BASE64_ENCODE", new ColumnMapping2("BASE64_ENCODE", 0x10, 1, 1));
      Functions.g("BASE64_DECODE", new ColumnMapping2("BASE64_DECODE", 0x10, 1, 1));
      //meta functions
      Functions.g("META", new ColumnMapping2("META", 0x10, 1, 1));
      Functions.g("PAIRS", new ColumnMapping2("PAIRS", 0x10, 1, 1));
      //UUID generation functions
      Functions.g("UUID", new ColumnMapping2("UUID", 9, 0, 1));
      //number functions
      Functions.g("ABS", new ColumnMapping2("ABS", 8, 1, 1).MarkKey());
      Functions.g("ACOS", new ColumnMapping2("ACOS", 8, 1, 1).MarkKey());
      Functions.g("ASIN", new ColumnMapping2("ASIN", 8, 1, 1).MarkKey());
      Functions.g("ATAN", new ColumnMapping2("ATAN", 8, 1, 1).MarkKey());
      Functions.g("ATAN2", new ColumnMapping2("ATAN2", 8, 2, 2).MarkKey());
      Functions.g("CEIL", new ColumnMapping2("CEIL", 11, 1, 1).MarkKey());
      Functions.g("COS", new ColumnMapping2("COS", 8, 1, 1).MarkKey());
      Functions.g("DEGREES", new ColumnMapping2("DEGREES", 8, 1, 1).MarkKey());
      Functions.g("E", new ColumnMapping2("E", 8, 0, 0));
      Functions.g("EXP", new ColumnMapping2("EXP", 8, 1, 1).MarkKey());
      Functions.g("LN", new ColumnMapping2("LN", 8, 1, 1).MarkKey());
      Functions.g("FLOOR", new ColumnMapping2("FLOOR", 11, 1, 1).MarkKey());
      Functions.g("PI", new ColumnMapping2("PI", 8, 0, 0));
      Functions.g("POWER", new ColumnMapping2("POWER", 8, 2, 2).MarkKey());
      Functions.g("RADIANS", new ColumnMapping2("RADIANS", 8, 1, 1).MarkKey());
      Functions.g("RANDOM", new ColumnMapping2("RANDOM", 8, 0, 1).MarkKey());
      Functions.g("ROUND", new ColumnMapping2("ROUND", 8, 1, 2).MarkKey());
      Functions.g("SIGN", new ColumnMapping2("SIGN", 11, 1, 1).MarkKey());
      Functions.g("SIN", new ColumnMapping2("SIN", 8, 1, 1).MarkKey());
      Functions.g("SQRT", new ColumnMapping2("SQRT", 8, 1, 1).MarkKey());
      Functions.g("TAN", new ColumnMapping2("TAN", 8, 1, 1).MarkKey());
      Functions.g("TRUNC", new ColumnMapping2("TRUNC", 8, 1, 2).MarkKey());
      //object functions
      Functions.g("OBJECT_ADD", new ColumnMapping2("OBJECT_ADD", 0x10, 3, -1));
      Functions.g("OBJECT_CONCAT", new ColumnMapping2("OBJECT_CONCAT", 0x10, 1, -1));
      Functions.g("OBJECT_INNER_PAIRS", new ColumnMapping2("OBJECT_INNER_PAIRS", 0x10, 1, 1));
      Functions.g("OBJECT_INNER_VALUES", new ColumnMapping2("OBJECT_INNER_VALUES", 0x10, 1, 1));
      Functions.g("OBJECT_LENGTH", new ColumnMapping2("OBJECT_LENGTH", 11, 1, 1));
      Functions.g("OBJECT_NAMES", new ColumnMapping2("OBJECT_NAMES", 0x10, 1, 1));
      Functions.g("OBJECT_PAIRS", new ColumnMapping2("OBJECT_PAIRS", 0x10, 1, 1));
      Functions.g("OBJECT_PUT", new ColumnMapping2("OBJECT_PUT", 0x10, 3, -1));
      Functions.g("OBJECT_RENAME", new ColumnMapping2("OBJECT_RENAME", 0x10, 3, -1));
      Functions.g("OBJECT_REMOVE", new ColumnMapping2("OBJECT_REMOVE", 0x10, 2, -1));
      Functions.g("OBJECT_REPLACE", new ColumnMapping2("OBJECT_REPLACE", 0x10, 3, -1));
      Functions.g("OBJECT_UNWRAP", new ColumnMapping2("OBJECT_UNWRAP", -99, 1, 1));
      Functions.g("OBJECT_VALUES", new ColumnMapping2("OBJECT_VALUES", 0x10, 1, 1));
      //regular expression functions
      Functions.g("REGEXP_CONTAINS", new ColumnMapping2("REGEXP_CONTAINS", 3, 2, 2));
      Functions.g("REGEXP_LIKE", new ColumnMapping2("REGEXP_LIKE", 3, 2, 2));
      Functions.g("REGEXP_POSITION", new ColumnMapping2("REGEXP_POSITION", 11, 2, 2));
      Functions.g("REGEXP_REPLACE", new ColumnMapping2("REGEXP_REPLACE", 0x10, 3, 4));
      //string functions
      Functions.g("CONTAINS", new ColumnMapping2("CONTAINS", 3, 2, 2));
      Functions.g("INITCAP", new ColumnMapping2("INITCAP", 0x10, 1, 1));
      Functions.g("LENGTH", new ColumnMapping2("LENGTH", 11, 1, 1));
      Functions.g("LOWER", new ColumnMapping2("LOWER", 0x10, 1, 1));
      Functions.g("LTRIM", new ColumnMapping2("LTRIM", 0x10, 1, 1));
      Functions.g("POSITION", new ColumnMapping2("POSITION", 11, 2, 2));
      Functions.g("REPEAT", new ColumnMapping2("REPEAT", 0x10, 2, 2));
      Functions.g("REPLACE", new ColumnMapping2("REPLACE", 0x10, 3, 4));
      Functions.g("REVERSE", new ColumnMapping2("REVERSE", 0x10, 1, 1));
      Functions.g("RTRIM", new ColumnMapping2("RTRIM", 0x10, 1, 2));
      Functions.g("SPLIT", new ColumnMapping2("SPLIT", 0x10, 1, 2));
      Functions.g("SUBSTR", new ColumnMapping2("SUBSTR", 0x10, 2, 3));
      Functions.g("SUFFIXES", new ColumnMapping2("SUFFIXES", 0x10, 1, 1));
      Functions.g("TITLE", new ColumnMapping2("TITLE", 0x10, 1, 1));
      Functions.g("TRIM", new ColumnMapping2("TRIM", 0x10, 1, 3));
      Functions.g("UPPER", new ColumnMapping2("UPPER", 0x10, 1, 1));
      //string functions with token
      Functions.g("CONTAINS_TOKEN", new ColumnMapping2("CONTAINS_TOKEN", 3, 2, 3));
      Functions.g("CONTAINS_TOKEN_LIKE", new ColumnMapping2("CONTAINS_TOKEN_LIKE", 3, 2, 3));
      Functions.g("CONTAINS_TOKEN_REGEXP", new ColumnMapping2("CONTAINS_TOKEN_REGEXP", 3, 2, 3));
      Functions.g("HAS_TOKEN", new ColumnMapping2("HAS_TOKEN", 3, 2, 3));
      Functions.g("TOKENS", new ColumnMapping2("TOKENS", 0x10, 1, -1));
      //type checking/conversion functions
      Functions.g("ISARRAY", new ColumnMapping2("ISARRAY", 3, 1, 1));
      Functions.g("ISATOM", new ColumnMapping2("ISATOM", 3, 1, 1));
      Functions.g("ISBOOLEAN", new ColumnMapping2("ISBOOLEAN", 3, 1, 1));
      Functions.g("ISNUMBER", new ColumnMapping2("ISNUMBER", 3, 1, 1));
      Functions.g("ISOBJECT", new ColumnMapping2("ISOBJECT", 3, 1, 1));
      Functions.g("ISSTRING", new ColumnMapping2("ISSTRING", 3, 1, 1));
      Functions.g("TYPE", new ColumnMapping2("TYPE", 0x10, 1, 1));
      Functions.g("TOARRAY", new ColumnMapping2("TOARRAY", 0x10, 1, 1));
      Functions.g("TOATOM", new ColumnMapping2("TOATOM", 0x10, 1, 1));
      Functions.g("TOBOOLEAN", new ColumnMapping2("TOBOOLEAN", 3, 1, 1));
      Functions.g("TONUMBER", new ColumnMapping2("TONUMBER", 8, 1, 1));
      Functions.g("TOOBJECT", new ColumnMapping2("TOOBJECT", 0x10, 1, 1));
      Functions.g("TOSTRING", new ColumnMapping2("TOSTRING", 0x10, 1, 1));

      #region Other common funtions mapped to Couchbase functions

      // CEILING is stored under its own key but names CEIL. Translate's ceiling branch emits
      // CEIL(...) by itself, so ceiling never reaches the table-driven branch.
      Functions.g("CEILING", new ColumnMapping2("CEIL", 11, 1, 1).MarkKey());
      Functions.g("COT", new ColumnMapping2("COT", 8, 1, 1).MarkKey());
      Functions.g("DATEPART", new ColumnMapping2("DATEPART", 0x10, 2, 3));
      Functions.g("DATEADD", new ColumnMapping2("DATEADD", 6, 3, 3));
      Functions.g("DATEDIFF", new ColumnMapping2("DATEDIFF", 11, 3, 3));
      Functions.g("DATE_TRUNC2", new ColumnMapping2("DATE_TRUNC2", 6, 2, 3));
      Functions.g("DATENAME", new ColumnMapping2("DATENAME", 0x10, 2, 3));
      Functions.g("ENDSWITH", new ColumnMapping2("ENDSWITH", 3, 2, 2));
      Functions.g("STARTSWITH", new ColumnMapping2("STARTSWITH", 0x10, 2, 2));
      Functions.g("GETDATE", new ColumnMapping2("GETDATE", 6, 0, 0));
      Functions.g("CURRENT_TIMESTAMP", new ColumnMapping2("CURRENT_TIMESTAMP", 6, 0, 0));
      Functions.g("CURRENT_DATE", new ColumnMapping2("CURRENT_DATE", 5, 0, 0));
      Functions.g("SYSDATETIME", new ColumnMapping2("SYSDATETIME", 6, 0, 0));
      Functions.g("GETUTCDATE", new ColumnMapping2("GETUTCDATE", 6, 0, 0));
      Functions.g("SYSUTCDATETIME", new ColumnMapping2("SYSUTCDATETIME", 6, 0, 0));
      Functions.g("YEAR", new ColumnMapping2("YEAR", 11, 1, 1));
      Functions.g("DAY", new ColumnMapping2("DAY", 11, 1, 1));
      Functions.g("MONTH", new ColumnMapping2("MONTH", 11, 1, 1));
      Functions.g("DAYOFMONTH", new ColumnMapping2("DAYOFMONTH", 11, 1, 1));
      Functions.g("DAYOFWEEK", new ColumnMapping2("DAYOFWEEK", 11, 1, 1));
      Functions.g("DAYOFYEAR", new ColumnMapping2("DAYOFYEAR", 11, 1, 1));
      Functions.g("HOUR", new ColumnMapping2("HOUR", 11, 1, 1));
      Functions.g("MINUTE", new ColumnMapping2("MINUTE", 11, 1, 1));
      Functions.g("SECOND", new ColumnMapping2("SECOND", 11, 1, 1));
      Functions.g("LEFT", new ColumnMapping2("LEFT", 0x10, 2, 2));
      Functions.g("RIGHT", new ColumnMapping2("RIGHT", 0x10, 2, 2));
      Functions.g("SQUARE", new ColumnMapping2("SQUARE", 8, 1, 1).MarkKey());
      Functions.g("CHAR_LENGTH", new ColumnMapping2("CHAR_LENGTH", 11, 1, 1));
      Functions.g("LEN", new ColumnMapping2("LEN", 11, 1, 1));
      Functions.g("SPACE", new ColumnMapping2("SPACE", 0x10, 1, 1));
      Functions.g("CONCAT", new ColumnMapping2("CONCAT", 0x10, 1, -1));
      // LOG10 and LOG also have their own Translate branches. LOG10 becomes LOG(...) and LOG
      // becomes LN(...), relying on LOG being the base-10 function and LN the natural logarithm in
      // N1QL.
      Functions.g("LOG10", new ColumnMapping2("LOG10", 8, 1, 1));
      Functions.g("LOG", new ColumnMapping2("LOG", 8, 1, 1));
      Functions.g("NEGATE", new ColumnMapping2("NEGATE", 8, 1, 1));
      Functions.g("MOD", new ColumnMapping2("MOD", 11, 2, 2));
      Functions.g("LOCATE", new ColumnMapping2("LOCATE", 11, 2, 3));
      // CHARINDEX shares the LOCATE mapping here. Translate handles both names in one branch,
      // which differs only in the not-found value and the start offset.
      Functions.g("CHARINDEX", new ColumnMapping2("LOCATE", 11, 2, 3));
      Functions.g("SUBSTRING", new ColumnMapping2("SUBSTRING", 0x10, 2, 3));
      Functions.g("ISDATE", new ColumnMapping2("ISDATE", 3, 1, 1));
      // EXPR is handled by its own branch in Translate, which requires exactly three arguments: an
      // operator string followed by two operands.
      Functions.g("EXPR", new ColumnMapping2("EXPR", -99, 3, 3));

      #endregion
      // CASE has no dedicated branch in Translate, so a call named case falls through to the
      // date-part test and then to the IsKey test.
      Functions.g("CASE", new ColumnMapping2("CASE", -99, 3, -1));
    }

    #region Constructor
    /// <summary>
    /// Set once by the constructor. Used for su when rendering arguments and for GetExpressionType
    /// when DATEADD chooses its form.
    /// </summary>
    private N1qlTranslatorBase translator;
    public FunctionTranslator(N1qlTranslatorBase translator)
    {
      this.translator = translator;
    }
    #endregion

    /// <summary>
    /// Gives sb the pieces TOSTRING(, the su rendering of value, and ), so the argument is forced
    /// to a string in the generated query whatever its source type.
    /// </summary>
    private void AppendString(QueryBuilder sb, ColumnValue value)
    {
      sb.Ti("TOSTRING(");
      sb.Ti(translator.su(value));
      sb.Ti(")");
    }

    /// <summary>
    /// Same shape as AppendString but wraps the rendering in TONUMBER(...), so arithmetic in the
    /// generated query works on numbers even when the argument arrives as a string.
    /// </summary>
    private void AppendNumber(QueryBuilder sb, ColumnValue value)
    {
      sb.Ti("TONUMBER(");
      sb.Ti(translator.su(value));
      sb.Ti(")");
    }

    /// <summary>
    /// Produces the N1QL text for one call. Each named branch validates args.m() and throws
    /// ComparisonException on a wrong count. Text is built in sb and returned at the end, except
    /// for the fixed current-time strings and the single-argument TRIM case, which return early.
    /// </summary>
    public string Translate(ExpressionOperand expression)
    {
      // Every comparison below uses a lower-case literal. Only the emitted names and the table
      // lookup use ToUpper().
      string name = expression.y().ToLower();
      ColumnCollection<ColumnValue> args = expression.L();
      // Looked up before the early returns, but read only by the IsKey branch near the end, which
      // tests it for null first.
      ColumnMapping2 function = FunctionTranslator.Functions.r(name.ToUpper());
      // The six current-time names return fixed text without looking at args. getdate, sysdatetime
      // and current_date give NOW_STR(), while getutcdate, sysutcdatetime and current_timestamp
      // give NOW_UTC().
      if (name.Equals("getdate"))
      {
        return "NOW_STR()";
      }
      if (name.Equals("sysdatetime"))
      {
        return "NOW_STR()";
      }
      if (name.Equals("getutcdate"))
      {
        return "NOW_UTC()";
      }
      if (name.Equals("sysutcdatetime"))
      {
        return "NOW_UTC()";
      }
      if (name.Equals("current_date"))
      {
        return "NOW_STR()";
      }
      if (name.Equals("current_timestamp"))
      {
        return "NOW_UTC()";
      }
      // One builder holds the output of every branch below. A branch that only throws leaves it
      // unused.
      QueryBuilder sb = new QueryBuilder();
      // SUM and AVG keep their own names but force their single argument to a number. For example,
      // SUM(DISTINCT x) yields SUM(DISTINCT TONUMBER(rendered x)).
      if (name.Equals("sum") || name.Equals("avg"))
      {
        if (args.m() != 1)
        {
          throw new ComparisonException("Couchbase", name.ToUpper() + " function requires 1 parameter");
        }
        sb.Ti(name.ToUpper());
        sb.Ti("(");
        ColumnValue arg = args.I(0);
        // A DISTINCT modifier arrives as an ExpressionOperand wrapping the real argument. When
        // KeywordValidator.tw is true for it, the keyword is written and arg is replaced by the
        // wrapped operand's first element.
        if (arg is ExpressionOperand && KeywordValidator.tw("distinct", ((ExpressionOperand)arg).y()))
        {
          sb.Ti("DISTINCT ");
          arg = ((ExpressionOperand)arg).L().I(0);
        }
        AppendNumber(sb, arg);
        sb.Ti(")");
      }
      else if (name.Equals("expr"))
      {
        if (args.m() != 3)
        {
          throw new ComparisonException("Couchbase", "EXPR function requires 3 parameters");
        }
        // The operator must pass the args.I(0) checks below before it is read with opInfo.L(""),
        // and it is copied into the output between the operands.
        ExpressionInfo opInfo = args.I(0).cY();
        if (!args.I(0).cK() || opInfo.F() != ValueKind.String)
        {
          throw new ComparisonException("Couchbase", "EXPR op must be a non-null string constant");
        }
        string op = opInfo.L("");
        // Only || is treated as string concatenation. With op + the output is (TONUMBER(a) +
        // TONUMBER(b)), and with op || it is (TOSTRING(a) || TOSTRING(b)).
        bool numeric = !op.Equals("||");
        sb.Ti("(");
        if (numeric)
        {
          AppendNumber(sb, args.I(1));
        }
        else
        {
          this.AppendString(sb, args.I(1));
        }
        sb.Ti(" ").Ti(op).Ti(" ");
        if (numeric)
        {
          AppendNumber(sb, args.I(2));
        }
        else
        {
          this.AppendString(sb, args.I(2));
        }
        sb.Ti(")");
      }
      else if (name.Equals("mod"))
      {
        if (args.m() != 2)
        {
          throw new ComparisonException("Couchbase", "MOD function requires 2 parameters");
        }
        // N1QL's % operator replaces the function call. For example, MOD(7, 3) becomes
        // (TONUMBER(7) % TONUMBER(3)).
        sb.Ti("(");
        AppendNumber(sb, args.I(0));
        sb.Ti(" % ");
        AppendNumber(sb, args.I(1));
        sb.Ti(")");
      }
      else if (name.Equals("negate"))
      {
        if (args.m() != 1)
        {
          throw new ComparisonException("Couchbase", "NEGATE function requires 1 parameter");
        }
        // The minus sign is placed directly before TONUMBER(...), so the result needs no extra
        // parentheses to stay a single term.
        sb.Ti("-");
        AppendNumber(sb, args.I(0));
      }
      else if (name.Equals("log10"))
      {
        if (args.m() != 1)
        {
          throw new ComparisonException("Couchbase", "LOG10 function requires 1 parameter");
        }
        sb.Ti("LOG(");
        AppendNumber(sb, args.I(0));
        sb.Ti(")");
      }
      else if (name.Equals("log"))
      {
        if (args.m() != 1)
        {
          throw new ComparisonException("Couchbase", "LOG function requires 1 parameter");
        }
        sb.Ti("LN(");
        AppendNumber(sb, args.I(0));
        sb.Ti(")");
      }
      else if (name.Equals("round"))
      {
        // With one argument the call maps directly to ROUND. With two, the second argument is the
        // number of decimal places, built as a scale factor.
        if (args.m() == 1)
        {
          sb.Ti("ROUND(");
          AppendNumber(sb, args.I(0));
          sb.Ti(")");
        }
        else if (args.m() == 2)
        {
          // The scale is text reused twice. For value 3.14159 and 2 places, ROUND(3.14159*100)/100
          // gives ROUND(314.159)/100 = 314/100 = 3.14.
          string scale = "POWER(10,TONUMBER(" + translator.su(args.I(1)) + "))";
          sb.Ti("(ROUND(");
          AppendNumber(sb, args.I(0));
          sb.Ti("*");
          sb.Ti(scale);
          sb.Ti(")/");
          sb.Ti(scale);
          sb.Ti(")");
        }
        else
        {
          throw new ComparisonException("Couchbase", "ROUND function requires 1 or 2 parameters");
        }
      }
      else if (name.Equals("ceiling"))
      {
        // Only the one-argument form is accepted, and it emits N1QL's CEIL with a numeric
        // argument.
        if (args.m() == 1)
        {
          sb.Ti("CEIL(");
          AppendNumber(sb, args.I(0));
          sb.Ti(")");
        }
        else
        {
          throw new ComparisonException("Couchbase", "CEILING function requires 1 parameter ");
        }
      }
      else if (name.Equals("cot"))
      {
        if (args.m() == 1)
        {
          // Cotangent is emitted as the reciprocal of tan, since the output is built from tan
          // rather than a direct cotangent call.
          sb.Ti("(1/tan(");
          AppendNumber(sb, args.I(0));
          sb.Ti("))");
        }
        else
        {
          throw new ComparisonException("Couchbase", "COT function requires 1 parameter ");
        }
      }
      else if (name.Equals("square"))
      {
        if (args.m() == 1)
        {
          // The argument is rendered twice instead of calling POWER. For example, SQUARE(4)
          // becomes (TONUMBER(4)*TONUMBER(4)) = 16.
          sb.Ti("(");
          AppendNumber(sb, args.I(0));
          sb.Ti("*");
          AppendNumber(sb, args.I(0));
          sb.Ti(")");
        }
        else
        {
          throw new ComparisonException("Couchbase", "SQUARE function requires 1 parameter ");
        }
      }
      else if (name.Equals("left"))
      {
        if (args.m() != 2)
        {
          throw new ComparisonException("Couchbase", "LEFT function requires 2 parameters");
        }
        // N1QL SUBSTR starts counting at 0, so start 0 plus the length gives the leftmost
        // characters. For example, LEFT('hello', 2) becomes SUBSTR('hello',0,2) = 'he'.
        sb.Ti("SUBSTR(");
        this.AppendString(sb, args.I(0));
        sb.Ti(",0,");
        AppendNumber(sb, args.I(1));
        sb.Ti(")");
      }
      else if (name.Equals("right"))
      {
        if (args.m() != 2)
        {
          throw new ComparisonException("Couchbase", "RIGHT function requires 2 parameters");
        }
        // count and str are built as text once and repeated in the CASE expression, so each
        // argument is rendered only once by su.
        string count = "TONUMBER(" + translator.su(args.I(1)) + ")";
        string str = "TOSTRING(" + translator.su(args.I(0)) + ")";
        // When the string is no longer than the count, the whole string is returned. Otherwise a
        // negative start of -count takes the tail: RIGHT('hello', 3) gives SUBSTR('hello',-3) =
        // 'llo', while RIGHT('hi', 5) gives 'hi'.
        sb.Ti("(CASE WHEN LENGTH(");
        sb.Ti(str);
        sb.Ti(") <= ");
        sb.Ti(count);
        sb.Ti(" THEN ");
        sb.Ti(str);
        sb.Ti(" ELSE SUBSTR(");
        sb.Ti(str);
        sb.Ti(",-1*");
        sb.Ti(count);
        sb.Ti(") END)");
      }
      else if (name.Equals("concat"))
      {
        // There is no count check here. Any number of arguments is accepted, each is forced to a
        // string and separated by commas, and zero arguments give CONCAT().
        sb.Ti("CONCAT(");
        for (int idx = 0; idx < args.m(); idx++)
        {
          if (idx > 0)
          {
            sb.Ti(",");
          }
          this.AppendString(sb, args.I(idx));
        }
        sb.Ti(")");
      }
      else if (name.Equals("char_length") || name.Equals("len"))
      {
        if (args.m() != 1)
        {
          throw new ComparisonException("Couchbase", "CHAR_LENGTH / LEN function requires 1 parameter");
        }
        // Both names become N1QL LENGTH applied to the string form of the single argument.
        sb.Ti("LENGTH(");
        this.AppendString(sb, args.I(0));
        sb.Ti(")");
      }
      else if (name.Equals("space"))
      {
        if (args.m() != 1)
        {
          throw new ComparisonException("Couchbase", "SPACE function requires 1 parameter");
        }
        // The number of spaces is the argument forced to a number. For example, SPACE(3) becomes
        // REPEAT(' ',TONUMBER(3)).
        sb.Ti("REPEAT(' ',");
        AppendNumber(sb, args.I(0));
        sb.Ti(")");
      }
      else if (name.Equals("locate") || name.Equals("charindex"))
      {
        // Both calls take the search text first and the searched string second. LOCATE reports
        // 1-based positions with 0 for not found, and CHARINDEX keeps N1QL's 0-based positions
        // with -1 for not found.
        bool isLocate = name.Equals("locate");
        string notFound = isLocate ? "0" : "-1";
        if (args.m() == 2)
        {
          // POSITION takes the searched string first, so the arguments are swapped.
          // LOCATE('l','hello') becomes POSITION('hello','l')+1 = 2+1 = 3, and a miss gives -1+1 =
          // 0, matching LOCATE's not-found value.
          sb.Ti("(POSITION(");
          this.AppendString(sb, args.I(1));
          sb.Ti(",");
          this.AppendString(sb, args.I(0));
          if (isLocate)
          {
            sb.Ti(")+1)");
          }
          else
          {
            sb.Ti("))");
          }
        }
        else if (args.m() == 3)
        {
          // The three-argument form searches from a start position. Each argument is rendered once
          // here and its text reused several times in the CASE expression below.
          string search = "TOSTRING(" + translator.su(args.I(0)) + ")";
          string str = "TOSTRING(" + translator.su(args.I(1)) + ")";
          string start = "TONUMBER(" + translator.su(args.I(2)) + ")";
          QueryBuilder inner = new QueryBuilder();
          // For LOCATE the start is 1-based, so start-1 gives SUBSTR's 0-based offset. For
          // CHARINDEX the start is used as given.
          inner.Ti("POSITION(SUBSTR(");
          inner.Ti(str);
          inner.Ti(",");
          inner.Ti(start);
          if (isLocate)
          {
            inner.Ti("-1),");
          }
          else
          {
            inner.Ti("),");
          }
          inner.Ti(search);
          inner.Ti(")");
          // The inner POSITION text is captured once because it is emitted twice: once for the -1
          // test and once for the result.
          string position = inner.ToString();
          // A start past the end of the string gives notFound, a miss inside the tail gives
          // notFound, and otherwise the tail position is shifted back by start.
          // LOCATE('l','hello',3): SUBSTR('hello',2) = 'llo', POSITION = 0, result 0+3 = 3.
          sb.Ti("(CASE WHEN ");
          sb.Ti(start);
          sb.Ti(" > LENGTH(");
          sb.Ti(str);
          sb.Ti(") THEN ").Ti(notFound).Ti(" WHEN ");
          sb.Ti(position);
          sb.Ti(" = -1 THEN ").Ti(notFound).Ti(" ELSE ");
          sb.Ti(position);
          sb.Ti("+");
          sb.Ti(start);
          sb.Ti(" END)");
        }
        else
        {
          throw new ComparisonException("Couchbase", "LOCATE / CHARINDEX function requires 2 or 3 parameters");
        }
      }
      else if (name.Equals("startswith"))
      {
        if (args.m() == 2)
        {
          // True only when args.I(1) is found at index 0 of args.I(0). A miss gives -1, and a
          // later match gives a positive index, so both are false.
          sb.Ti("(POSITION(");
          this.AppendString(sb, args.I(0));
          sb.Ti(",");
          this.AppendString(sb, args.I(1));
          sb.Ti(") = 0)");
        }
        else
        {
          throw new ComparisonException("Couchbase", "STARTSWITH function requires 2 parameters");
        }
      }
      else if (name.Equals("endswith"))
      {
        if (args.m() == 2)
        {
          // The suffix test reverses both strings and is true only when the reversed suffix is
          // found at index 0 of the reversed string.
          sb.Ti("(POSITION(REVERSE(");
          this.AppendString(sb, args.I(0));
          sb.Ti("),REVERSE(");
          this.AppendString(sb, args.I(1));
          sb.Ti(")) = 0)");
        }
        else
        {
          throw new ComparisonException("Couchbase", "ENDSWITH function requires 2 parameters");
        }
      }
      else if (name.Equals("substring"))
      {
        // str and startPos are shared by the two- and three-argument forms and are built before
        // the count is checked.
        string str = "TOSTRING(" + translator.su(args.I(0)) + ")";
        string startPos = "TONUMBER(" + translator.su(args.I(1)) + ")";
        if (args.m() == 2)
        {
          // SUBSTRING counts from 1 while N1QL SUBSTR counts from 0, hence startPos-1, and a start
          // past the end gives ''. For example, SUBSTRING('hello',2,3) gives SUBSTR('hello',1,3) =
          // 'ell'.
          sb.Ti("(CASE WHEN ");
          sb.Ti(startPos);
          sb.Ti(" > LENGTH(");
          sb.Ti(str);
          sb.Ti(") THEN '' ELSE SUBSTR(");
          sb.Ti(str);
          sb.Ti(",");
          sb.Ti(startPos);
          sb.Ti("-1) END)");
        }
        else if (args.m() == 3)
        {
          sb.Ti("(CASE WHEN ");
          sb.Ti(startPos);
          sb.Ti(" > LENGTH(");
          sb.Ti(str);
          sb.Ti(") THEN '' ELSE SUBSTR(");
          sb.Ti(str);
          sb.Ti(",");
          sb.Ti(startPos);
          sb.Ti("-1,");
          AppendNumber(sb, args.I(2));
          sb.Ti(") END)");
        }
        else
        {
          throw new ComparisonException("Couchbase", "SUBSTRING function requires 2 or 3 parameters");
        }
      }
      else if (name.Equals("position"))
      {
        if (args.m() != 2)
        {
          throw new ComparisonException("Couchbase", "POSITION function requires 2 parameters");
        }
        sb.Ti("POSITION(");
        this.AppendString(sb, args.I(1));
        sb.Ti(", ");
        this.AppendString(sb, args.I(0));
        sb.Ti(")");
      }
      else
      {
        // The SQL-92 form arrives as a trim specification followed by the values. A single
        // argument makes the method return an empty string instead of building any output.
        if (name.Equals("trim"))
        {
          if (args.m() == 1)
          {
            return "";
          }
          if (args.m() != 3 && args.m() != 2)
          {
            throw new ComparisonException("Couchbase", "SQL-92 TRIM function requires 2 or 3 parameters");
          }
          // The lower-cased specification picks the function: leading gives LTRIM, trailing gives
          // RTRIM, and both or any other value gives TRIM.
          string trimSpec = args.I(0).cY().L("both").ToLower();
          if (trimSpec.Equals("leading"))
          {
            sb.Ti("LTRIM(");
          }
          else if (trimSpec.Equals("trailing"))
          {
            sb.Ti("RTRIM(");
          }
          else
          {
            sb.Ti("TRIM(");
          }
          // With three arguments they are specification, characters and value. The character list
          // is written only when args.I(1) is not null. With two arguments the value is args.I(1)
          // and no character list is written.
          int valueIndex = -1;
          int charsIndex = -1;
          if (args.m() == 3)
          {
            valueIndex = 2;
            if (args.I(1) != null)
            {
              charsIndex = 1;
            }
          }
          else if (args.m() == 2)
          {
            valueIndex = 1;
          }
          // The value goes first and the optional character list second. For example, LEADING 'x'
          // FROM s becomes LTRIM(TOSTRING(s), TOSTRING('x')).
          this.AppendString(sb, args.I(valueIndex));
          if (charsIndex != -1)
          {
            sb.Ti(", ");
            this.AppendString(sb, args.I(charsIndex));
          }
          sb.Ti(")");
        }
        else if (name.Equals("datepart") || name.Equals("extract"))
        {
          // Both datepart and extract take a part and a date. The part is mapped with
          // forArithmetic false, so dayofweek, weekday and dw keep day_of_week instead of
          // collapsing to day.
          if (args.m() != 2)
          {
            throw new ComparisonException("Couchbase", "DATEPART function requires 2 parameters");
          }
          // GetDatePartName accepts only certain argument shapes and throws for any other. A name
          // that MapDatePart does not know yields null and the ComparisonException below.
          string partName = GetDatePartName(args.I(0));
          string part = this.MapDatePart(partName, false);
          if (part == null)
          {
            throw new ComparisonException("Couchbase", "DATEPART does not accept part " + partName);
          }
          sb.Ti("DATE_PART_STR(");
          sb.Ti(translator.su(args.I(1)));
          sb.Ti(",");
          sb.Ti("'").Ti(part).Ti("')");
          // One is added to N1QL's day_of_week value, so the result counts days from 1 rather than
          // 0.
          if (part.Equals("day_of_week"))
          {
            sb.Ti("+1");
          }
        }
        else if (name.Equals("dateadd"))
        {
          if (args.m() != 3)
          {
            throw new ComparisonException("Couchbase", "DATEADD function requires 3 parameters");
          }
          // The part is mapped with forArithmetic true, so dayofyear, dayofweek and weekday all
          // add whole days.
          string partName = GetDatePartName(args.I(0));
          string part = this.MapDatePart(partName, true);
          if (part == null)
          {
            throw new ComparisonException("Couchbase", "Unknown date part: " + partName);
          }
          // Time-of-day units always go through the millisecond functions. Any date argument whose
          // GetExpressionType result is not 5 does too, so only the remaining case uses
          // DATE_ADD_STR directly.
          bool useMillis = part.Equals("hour") || part.Equals("minute") || part.Equals("second") || part.Equals("millisecond");
          useMillis = useMillis || !(translator.GetExpressionType(args.I(2)) == 5);
          if (useMillis)
          {
            // The date is converted to milliseconds, shifted and converted back. For example,
            // DATEADD(hour, 2, d) becomes
            // MILLIS_TO_STR(DATE_ADD_MILLIS(STR_TO_MILLIS(d),TONUMBER(2),'hour')).
            sb.Ti("MILLIS_TO_STR(DATE_ADD_MILLIS(STR_TO_MILLIS(");
            sb.Ti(translator.su(args.I(2)));
            sb.Ti("),");
            AppendNumber(sb, args.I(1));
            sb.Ti(",'").Ti(part).Ti("'))");
          }
          else
          {
            sb.Ti("DATE_ADD_STR(");
            sb.Ti(translator.su(args.I(2)));
            sb.Ti(",");
            AppendNumber(sb, args.I(1));
            sb.Ti(",'").Ti(part).Ti("')");
          }
        }
        else if (name.Equals("datediff"))
        {
          if (args.m() != 3)
          {
            throw new ComparisonException("Couchbase", "DATEDIFF function requires 3 parameters");
          }
          // The later date, args.I(2), is passed first and the earlier date, args.I(1), second.
          // This ordering makes the result positive when the end follows the start.
          sb.Ti("DATE_DIFF_MILLIS(STR_TO_MILLIS(");
          sb.Ti(translator.su(args.I(2)));
          sb.Ti("),STR_TO_MILLIS(");
          sb.Ti(translator.su(args.I(1)));
          sb.Ti("),");
          // The part is read after the date arguments are written and is mapped for arithmetic, so
          // dayofweek or weekday measure the difference in days.
          string part = GetDatePartName(args.I(0));
          part = this.MapDatePart(part, true);
          sb.Ti("'").Ti(part).Ti("')");
        }
        else if (name.Equals("datename"))
        {
          if (args.m() != 2 && args.m() != 3)
          {
            throw new ComparisonException("Couchbase", "DATENAME function requires 2 or 3 parameters");
          }
          // The part is mapped with forArithmetic false so that dayofweek, weekday and dw select
          // the weekday-name table below.
          string part = this.MapDatePart(GetDatePartName(args.I(0)), false);
          if (KeywordValidator.tw(part, "day_of_week"))
          {
            // The day_of_week value indexes the array directly with no offset, so index 0 gives
            // 'Sunday'.
            sb.Ti("['Sunday',");
            sb.Ti(" 'Monday',");
            sb.Ti(" 'Tuesday',");
            sb.Ti(" 'Wednesday',");
            sb.Ti(" 'Thursday',");
            sb.Ti(" 'Friday',");
            sb.Ti(" 'Saturday'][DATE_PART_STR(");
            sb.Ti(translator.su(args.I(1)));
            sb.Ti(", 'day_of_week')]");
          }
          else if (KeywordValidator.tw(part, "month"))
          {
            sb.Ti("['January',");
            sb.Ti(" 'February',");
            sb.Ti(" 'March',");
            sb.Ti(" 'April',");
            sb.Ti(" 'May',");
            sb.Ti(" 'June',");
            sb.Ti(" 'July',");
            sb.Ti(" 'August',");
            sb.Ti(" 'September',");
            sb.Ti(" 'October',");
            sb.Ti(" 'November',");
            // The month value has 1 subtracted before indexing, so month 1 selects 'January' at
            // index 0.
            sb.Ti(" 'December'][DATE_PART_STR(");
            sb.Ti(translator.su(args.I(1)));
            sb.Ti(", 'month') - 1]");
          }
          else
          {
            // Any other part returns its number as a string, so DATENAME keeps returning text, as
            // it does for the name tables.
            sb.Ti("TOSTRING(DATE_PART_STR(");
            sb.Ti(translator.su(args.I(1)));
            sb.Ti(",'").Ti(part).Ti("'))");
          }
        }
        else if (name.Equals("date_trunc2"))
        {
          if (args.m() != 2 && args.m() != 3)
          {
            throw new ComparisonException("Couchbase", "DATE_TRUNC2 function requires 2 or 3 parameters");
          }
          // The part is mapped with forArithmetic true, so day-like aliases truncate to day. Only
          // the part and args.I(1) appear in the output.
          string part = this.MapDatePart(GetDatePartName(args.I(0)), true);
          sb.Ti("DATE_TRUNC_STR(");
          sb.Ti(translator.su(args.I(1)));
          sb.Ti(",");
          sb.Ti("'").Ti(part).Ti("')");
        }
        else if (name.Equals("isdate"))
        {
          if (args.m() != 1)
          {
            throw new ComparisonException("Couchbase", "ISDATE function requires 1 parameter");
          }
          // A value counts as a date when STR_TO_MILLIS produces a non-null result for it.
          sb.Ti("(STR_TO_MILLIS(");
          sb.Ti(translator.su(args.I(0)));
          sb.Ti(") IS NOT NULL)");
        }
        else if (this.MapDatePart(name, false) != null)
        {
          string part = this.MapDatePart(name, false);
          if (args.m() != 1)
          {
            throw new ComparisonException("Couchbase", name + " function requires 1 parameter");
          }
          sb.Ti("DATE_PART_STR(");
          sb.Ti(translator.su(args.I(0)));
          sb.Ti(",'").Ti(part).Ti("')");
          // As in the datepart branch, day_of_week is shifted by one, so DAYOFWEEK and DATEPART
          // agree.
          if (part.Equals("day_of_week"))
          {
            sb.Ti("+1");
          }
        }
        else if(function != null && function.IsKey)
        {
          sb.Ti(name.ToUpper());
          sb.Ti("(");
          for (int idx = 0; idx < args.m(); idx++)
          {
            if (idx > 0)
            {
              sb.Ti(", ");
            }
            AppendNumber(sb, args.I(idx));
          }
          sb.Ti(")");
        }
        else
        {
          // Names that match no branch, including those absent from Functions, end up here with
          // sb.y(0).
          sb.y(0);
        }
      }
      // Every branch that did not return or throw leaves its complete text in sb.
      return sb.ToString();
    }

    /// <summary>
    /// Maps a lower-case date-part name or alias to the N1QL part name, or returns null for an
    /// unknown one. Checks run in order, and inputs are lower-cased by their callers.
    /// </summary>
    private string MapDatePart(string part, bool forArithmetic)
    {
      if (part.Equals("millennium"))
      {
        return "millennium";
      }
      if (part.Equals("century"))
      {
        return "century";
      }
      if (part.Equals("decade"))
      {
        return "decade";
      }
      if (part.Equals("year") || part.Equals("yy") || part.Equals("yyyy"))
      {
        return "year";
      }
      if (part.Equals("quarter") || part.Equals("q") || part.Equals("qq"))
      {
        return "quarter";
      }
      if (part.Equals("month") || part.Equals("m") || part.Equals("mm"))
      {
        return "month";
      }
      // In arithmetic, day-of-year and day-of-week units are whole days. Outside arithmetic they
      // name distinct N1QL parts.
      if (part.Equals("dayofyear") || part.Equals("y") || part.Equals("dy"))
      {
        return forArithmetic ? "day" : "day_of_year";
      }
      if (part.Equals("dayofweek"))
      {
        return forArithmetic ? "day" : "day_of_week";
      }
      if (part.Equals("day") || part.Equals("d") || part.Equals("dd") || part.Equals("dayofmonth"))
      {
        return "day";
      }
      if (part.Equals("week") || part.Equals("wk") || part.Equals("ww"))
      {
        return "week";
      }
      // weekday and dw mirror dayofweek: day in arithmetic and day_of_week otherwise.
      if (part.Equals("weekday") || part.Equals("dw"))
      {
        return forArithmetic ? "day" : "day_of_week";
      }
      if (part.Equals("hour") || part.Equals("hh"))
      {
        return "hour";
      }
      if (part.Equals("minute") || part.Equals("n") || part.Equals("mi"))
      {
        return "minute";
      }
      if (part.Equals("second") || part.Equals("s") || part.Equals("ss"))
      {
        return "second";
      }
      if (part.Equals("millisecond") || part.Equals("ms"))
      {
        return "millisecond";
      }
      // Both offset aliases map to N1QL's timezone part.
      if (part.Equals("tzoffset") || part.Equals("tz"))
      {
        return "timezone";
      }
      // A null result is treated as an error by the datepart and dateadd branches and decides the
      // name-as-part test in Translate.
      return null;
    }

    /// <summary>
    /// Takes the part name from a ColumnBinding, DatePartExpression or ExtractExpression and
    /// lower-cases it, so MapDatePart receives lower-case text. Any other argument type throws
    /// ComparisonException.
    /// </summary>
    private string GetDatePartName(ColumnValue value)
    {
      if (value is ColumnBinding)
      {
        return ((ColumnBinding)value).y().ToLower();
      }
      if (value is DatePartExpression)
      {
        return ((DatePartExpression)value).k().ToLower();
      }
      if (value is ExtractExpression)
      {
        return ((ExtractExpression)value).j().ToLower();
      }
      throw new ComparisonException("Couchbase", "Unable to convert date function: Cannot extract date part from argument");
    }

  }
}
