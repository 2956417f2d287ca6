/*
 * Implements a group of query-language functions. Each is a FunctionBase subclass whose
 * constructor passes a function name, a numeric code and the minimum and maximum argument counts,
 * and whose Evaluate receives its arguments as an object array. FunctionRegistry builds, once and
 * under a lock, a case-insensitive map from names to single instances of these and many other
 * function classes, so every lookup of a name hands back the same object. Most Evaluate methods
 * convert arguments through ValueCast and DateTimeValue, return early when g returns true for the
 * first argument, and throw ResourceMessages2 exceptions under the "Function" category for bad
 * input. ExprFunction evaluates either an operator with two operands or a text expression, and it
 * also works out its descriptor's result code from the argument descriptors.
 */
using System;

namespace QueryEngine
{
  internal class DayFunction : FunctionBase
  {
    public DayFunction() : base("DAY", 11, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0])) { return null; }
	    
	    // Conversion runs only after g has returned false, so the early return above skips
	    // ValueCast.lx entirely; the result is whatever M() yields on the converted date.
	    DateTimeValue date = ValueCast.lx(args[0], new DateTimeValue());
	    
	    return date.M();
    }
  }
	internal class DayNameFunction : FunctionBase
	{
    /// <summary>
    /// Index 0 is Monday and index 6 is Sunday, and Evaluate maps Z() onto this array, so this
    /// order decides every name DAYNAME returns; the array is static and shared by all calls.
    /// </summary>
    private static string[] DayNames = new string[]{
      "Monday",
      "Tuesday",
      "Wednesday",
      "Thursday",
      "Friday",
      "Saturday",
      "Sunday"
    };

    public DayNameFunction() : base("DAYNAME", 16, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    DateTimeValue date;
      int firstDay, dayOfWeek;
      // Returns null either when g returns true or when the argument's ValueCast.ll text is empty,
      // so an empty string gives null rather than reaching the date conversion.
      if (g(args[0]) ||
        ValueCast.ll(args[0], null).Length <= 0) { return null; }

      // A DateTimeValue argument is used as is, without going through ValueCast.lx; any other
      // value is converted.
      if (args[0] is DateTimeValue)
      {
        date = (DateTimeValue)args[0];
      }
      else
      {
        date = ValueCast.lx(args[0], new DateTimeValue());
      }
      
      // Trace with firstDay fixed at 1: Z() of 1 gives index 0 (Monday) and 7 gives index 6
      // (Sunday), while Z() of 0 takes the else branch, where 6 - 0 also picks index 6, Sunday;
      // Z() values from 0 to 7 all land inside the seven-entry array.
      firstDay = 1;
      dayOfWeek = date.Z();
      if (dayOfWeek >= firstDay)
      {
        return DayNames[dayOfWeek - firstDay];
      }
      else
      {
        return DayNames[6 - dayOfWeek];
      }
    }
  }

	internal class DayOfWeekFunction : FunctionBase
	{
    public DayOfWeekFunction() : base("DAYOFWEEK", 11, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0])) { return null; }
	    
	    DateTimeValue date = ValueCast.lx(args[0], new DateTimeValue());
	    
	    // Adds one to Z(), so a Z() of 0, which DAYNAME names Sunday, is reported as 1, and a Z()
	    // of 1, Monday there, as 2.
	    return date.Z() + 1;
    }
  }

	internal class DayOfYearFunction : FunctionBase
	{
    public DayOfYearFunction() : base("DAYOFYEAR", 11, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0])) { return null; }
	    
	    DateTimeValue date = ValueCast.lx(args[0], new DateTimeValue());
	    
	    // Returns Fx() of the converted date unchanged, with the same early return and conversion
	    // order as DAY and DAYOFWEEK.
	    return date.Fx();
    }
  }
 
	internal class FunctionRegistry
	{
    /// <summary>
    /// Assigned only inside GetFunctions while still null and never replaced, so the registered
    /// function objects are shared by all callers for the lifetime of the type.
    /// </summary>
    private static ComparableOrderedMap<string, FunctionDefinition> functions;
    private static readonly object SyncRoot = new object();

    /// <summary>
    /// Returns the shared map itself, not a copy, so a change made through it by one caller is seen
    /// by all later callers.
    /// </summary>
    public static ComparableOrderedMap<string, FunctionDefinition> GetFunctions() {
	    // Lazily built on first call under a lock, so callers only see the complete map. Keys
	    // compare case-insensitively in the invariant culture.
	    lock (SyncRoot)
	    if (functions == null)
	    {
	      functions = new ComparableOrderedMap<string, FunctionDefinition>(StringComparer.InvariantCultureIgnoreCase);

	      // Each name is set once, but some classes appear under two names, each with its own
	      // instance: EOMONTH and LAST_DAY, and CEILING and CEIL.
	      functions.SetValue("ABS", new AbsFunction2());            
	      // Registered with the parameterless constructor, so this EXPR instance reports false
	      // from IsCompactForm.
	      functions.SetValue("EXPR", new ExprFunction());            
	      functions.SetValue("SUBSTRING", new SubstringFunction());        
	      functions.SetValue("JSON_EXTRACT", new JsonExtractFunction());            
	      functions.SetValue("JSON_AVG", new JsonAvgFunction());            
	      functions.SetValue("JSON_COUNT", new JsonCountFunction());            
	      functions.SetValue("JSON_MAX", new JsonMaxFunction());            
	      functions.SetValue("JSON_MIN", new JsonMinFunction());            
	      functions.SetValue("JSON_SUM", new JsonPathHelper());            
	      functions.SetValue("CONCAT", new ConcatFunction2());            
	      functions.SetValue("UPPER", new UpperFunction());            
	      functions.SetValue("ASCII", new AsciiFunction2());            
	      functions.SetValue("CHAR", new CharFunction2());            
	      functions.SetValue("CHARINDEX", new CharIndexFunction2());            
	      functions.SetValue("INDEXOF", new IndexOfFunction());            
	      functions.SetValue("CONTAINS", new ContainsFunction());            
	      functions.SetValue("LEN", new LengthFunction());            
	      functions.SetValue("LTRIM", new LeftTrimFunction());            
	      functions.SetValue("NCHAR", new NCharFunction());            
	      functions.SetValue("SOUNDEX", new SoundexFunction());            
	      functions.SetValue("SPACE", new SpaceFunction());            
	      functions.SetValue("TRIM", new TrimFunction());            
	      functions.SetValue("RTRIM", new RightTrimFunction());            
	      functions.SetValue("UNICODE", new UnicodeFunction());            
	      functions.SetValue("PATINDEX", new PatIndexFunction());            
	      functions.SetValue("STR", new StrFunction());            
	      functions.SetValue("QUOTENAME", new QuoteNameFunction());            
	      functions.SetValue("STUFF", new StuffFunction());            
	      functions.SetValue("REPLACE", new ReplaceFunction());            
	      functions.SetValue("FORMAT", new FormatFunction());            
	      functions.SetValue("REPLICATE", new ReplicateFunction());            
	      functions.SetValue("LEFT", new LeftFunction());            
	      functions.SetValue("REVERSE", new ReverseFunction());            
	      functions.SetValue("RIGHT", new RightFunction());            
	      functions.SetValue("LOWER", new LowerFunction());            
	      functions.SetValue("STARTSWITH", new StartsWithFunction());            
	      functions.SetValue("ENDSWITH", new EndsWithFunction());            
	      functions.SetValue("XML_EXTRACT", new XmlExtractFunction());            
	      functions.SetValue("TOSTRING", new ToStringFunction());            
	      functions.SetValue("CURRENT_TIMESTAMP", new CurrentTimestampFunction());            
	      functions.SetValue("DATEFROMPARTS", new DateFromPartsFunction());            
	      functions.SetValue("DATENAME", new DateNameFunction());            
	      functions.SetValue("DATEPART", new DatePartFunction());            
	      functions.SetValue("DATETIME2FROMPARTS", new DateTime2FromPartsFunction());            
	      functions.SetValue("EOMONTH", new EndOfMonthFunction());            
	      functions.SetValue("LAST_DAY", new EndOfMonthFunction());            
	      functions.SetValue("SMALLDATETIMEFROMPARTS", new SmallDateTimeFromPartsFunction());            
	      functions.SetValue("ISDATE", new IsDateFunction());            
	      functions.SetValue("SYSUTCDATETIME", new SysUtcDateTimeFunction());            
	      functions.SetValue("DATETIMEFROMPARTS", new DateTimeFromPartsFunction());            
	      functions.SetValue("TIMEFROMPARTS", new TimeFromPartsFunction());            
	      functions.SetValue("YEAR", new YearFunction());            
	      functions.SetValue("MONTH", new MonthFunction());            
	      functions.SetValue("DAY", new DayFunction());            
	      functions.SetValue("DATEDIFF", new DateDiffFunction());            
	      functions.SetValue("DATEADD", new DateAddFunction());            
	      functions.SetValue("FROM_UNIXTIME", new FromUnixTimeFunction());            
	      functions.SetValue("ACOS", new AcosFunction2());            
	      functions.SetValue("ASIN", new AsinFunction2());            
	      functions.SetValue("ATAN", new AtanFunction2());            
	      // ATN2 and ATAN2, registered further down, are served by two different classes,
	      // Atan2Function2 and Atan2Function.
	      functions.SetValue("ATN2", new Atan2Function2());            
	      functions.SetValue("CEILING", new CeilingFunction2());            
	      functions.SetValue("CEIL", new CeilingFunction2());            
	      functions.SetValue("COS", new CosineFunction());            
	      functions.SetValue("COT", new CotangentFunction());            
	      functions.SetValue("DEGREES", new DegreesFunction());            
	      functions.SetValue("EXP", new ExpFunction());            
	      functions.SetValue("FLOOR", new FloorFunction());            
	      functions.SetValue("LOG", new LogFunction());            
	      functions.SetValue("LOG10", new Log10Function());            
	      functions.SetValue("PI", new PiFunction());            
	      functions.SetValue("POWER", new PowerFunction());            
	      functions.SetValue("RADIANS", new RadiansFunction());            
	      functions.SetValue("RAND", new RandFunction());            
	      functions.SetValue("ROUND", new RoundFunction());            
	      functions.SetValue("SIGN", new SignFunction());            
	      functions.SetValue("SIN", new SineFunction());            
	      functions.SetValue("SQRT", new SqrtFunction());            
	      functions.SetValue("SQUARE", new SquareFunction());            
	      functions.SetValue("TAN", new TanFunction());            
	      functions.SetValue("CURRENT_DATE", new CurrentDateFunction());            
	      functions.SetValue("GETDATE", new GetDateFunction());            
	      functions.SetValue("GETUTCDATE", new GetUtcDateFunction());            
	      functions.SetValue("SYSDATETIME", new SysDateTimeFunction());            
	      functions.SetValue("STRTODATE", new StrToDateFunction());            
	      functions.SetValue("HEX", new HexFunction());            
	      functions.SetValue("FDQUARTER", new FirstDayOfQuarterFunction());            
	      functions.SetValue("LDQUARTER", new LastDayOfQuarterFunction());            
	      functions.SetValue("FDMONTH", new FirstDayOfMonthFunction());            
	      functions.SetValue("LDMONTH", new LastDayOfMonthFunction());            
	      functions.SetValue("FDWEEK", new FirstDayOfWeekFunction());            
	      functions.SetValue("LDWEEK", new LastDayOfWeekFunction());            
	      functions.SetValue("NEGATE", new NegateFunction2());            
	      functions.SetValue("QUARTER", new QuarterFunction());            
	      functions.SetValue("MOD", new ModFunction2());            
	      functions.SetValue("WEEK", new WeekOfYearFunction());            
	      functions.SetValue("HOUR", new HourFunction());            
	      functions.SetValue("MINUTE", new MinuteFunction());            
	      functions.SetValue("SECOND", new SecondFunction());            
	      functions.SetValue("DAYOFWEEK", new DayOfWeekFunction());            
	      functions.SetValue("DAYOFMONTH", new DayOfMonthFunction());            
	      functions.SetValue("DAYOFYEAR", new DayOfYearFunction());            
	      functions.SetValue("LOCATE", new LocateFunction());            
	      functions.SetValue("ATAN2", new Atan2Function());            
	      functions.SetValue("CHAR_LENGTH", new CharLengthFunction());            
	      functions.SetValue("OCTET_LENGTH", new OctetLengthFunction());            
	      functions.SetValue("DATE_FORMAT", new DateFormatFunction());            
	      functions.SetValue("TRUNC", new TruncFunction());            
	      functions.SetValue("DATE_TRUNC", new DateTruncFunction());            
	      functions.SetValue("DATE_TRUNC2", new DateTrunc2Function());            
	      functions.SetValue("DATE", new DateFunction());            
	      functions.SetValue("FILESIZE", new FileSizeFunction());            
	      functions.SetValue("FILEMODIFIEDTIME", new FileModifiedTimeFunction());            
	      functions.SetValue("TO_DAYS", new ToDaysFunction());            
	      functions.SetValue("LAST_WEEK", new LastWeekFunction());            
	      functions.SetValue("LAST_MONTH", new LastMonthFunction());            
	      functions.SetValue("LAST_YEAR", new LastYearFunction());            
	      functions.SetValue("GREATEST", new GreatestFunction2());            
	      functions.SetValue("LEAST", new LeastFunction2());            
	      functions.SetValue("FROM_DAYS", new FromDaysFunction());            
	      functions.SetValue("_ROW_NUMBER_", new RowNumberFunction2());            
	      functions.SetValue("HASHBYTES", new HashBytesFunction());            
	      functions.SetValue("MASK", new MaskFunction());            
	      functions.SetValue("EXTRACT", new ExtractFunction());            
	      functions.SetValue("POSITION", new PositionFunction());            
	      functions.SetValue("CURRENT_TIME", new CurrentTimeFunction());            
	      functions.SetValue("DAYNAME", new DayNameFunction());            
	      functions.SetValue("MONTHNAME", new MonthNameFunction());            
	      functions.SetValue("MAKEDATE", new MakeDateFunction());            
	      functions.SetValue("SPLIT", new SplitFunction());      
	    }
	    return functions;
    }
  }
 
	internal class DegreesFunction : FunctionBase
	{
    public DegreesFunction() : base("DEGREES", 8, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0])) { return null; }
	    
	    double radians = ValueCast.lm(args[0], 0d);
	    
	    // Multiplies by 180/π, so an input of π returns 180 and an input of 1 returns about
	    // 57.2958, as a double.
	    return radians * (180d / System.Math.PI); 
    }
  }	
	internal class EndsWithFunction : FunctionBase
	{
    public EndsWithFunction() : base("ENDSWITH", 11, 2, 2) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    // Unlike most functions here, when g returns true for either argument the result is 0, not
	    // null.
	    if (g(args[0]) || g(args[1])) { return 0; }
	    
	    // Both sides are upper-cased before comparing, so the match ignores case:
	    // ENDSWITH('Report.PDF', '.pdf') returns 1; an empty suffix makes string.EndsWith return
	    // true and so also yields 1.
	    string text = ValueCast.ll(args[0], "").ToUpper();
      string suffix = ValueCast.ll(args[1], "").ToUpper();
      
      return text.EndsWith(suffix) ? 1 : 0;
    }
  }
 
	internal class EndOfMonthFunction : FunctionBase
	{
    public EndOfMonthFunction() : base("EOMONTH", 5, 1, 2) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0])) { return null; }
      
      // start_date is read as text first so that null or empty input can be rejected with its own
      // message before any date conversion is tried.
      string startText = ValueCast.ll(args[0], null);
      // months_to_add is optional: with one argument, or when its text is null or empty,
      // monthsToAdd keeps 0.
      string monthsText = "";
      if (args.Length > 1)
      {
        monthsText = ValueCast.ll(args[1], null);
      }
      int monthsToAdd = 0;

      if (startText == null || startText.Length <= 0)
      {
        throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The value for start_date is not a valid date."));
      }

      DateTimeValue date;
      // Any exception from the conversion is replaced by the start_date message, so the original
      // error detail is not carried along.
      try
      {
        date = ValueCast.lx(startText, new DateTimeValue(0L));
      }
      catch (Exception)
      {
        throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The value for start_date is not a valid date."));
      }
      
      if (monthsText != null && monthsText.Length > 0)
      {
        // A failing ValueCast.lP is likewise replaced by the month_to_add message.
        try
        {
          monthsToAdd = ValueCast.lP(monthsText, 0);
        }
        catch (Exception)
        {
          throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The value for month_to_add must be an integer."));
        }
      }
      
      // Y receives monthsToAdd + 1, so 0 passes 1 and 2 passes 3; it acts on the converted date
      // before p() and B() are read, so the new value below is built from the changed date with
      // day 1, and t(-1) is then applied to that new value, which is what the function returns.
      date.Y(monthsToAdd + 1);
      DateTimeValue endOfMonth = new DateTimeValue(date.p(), date.B(), 1);
      endOfMonth.t(-1);          
      return endOfMonth;
    }
  }

	internal class ExpFunction : FunctionBase
	{
    public ExpFunction() : base("EXP", 8, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0])) { return null; }
	    
	    // Reads the exponent as a double, so fractional exponents keep full precision for Math.Pow.
	    double exponent = ValueCast.lm(args[0], 1d);
	    
	    // EXP(0) returns 1 and EXP(1) returns Math.E, about 2.71828.
	    return System.Math.Pow(Math.E, exponent); 
    }
  }

	internal class ExprFunction : FunctionBase
	{
    /// <summary>
    /// Set only by the constructor and read only by IsCompactForm.
    /// </summary>
    private bool compact;

    public ExprFunction() : this(false) { }

    public ExprFunction(bool compactForm) : base("EXPR", -99, 1, 3) {
	    compact = compactForm;
    }

    public override bool IsCompactForm() {
	    return compact;
    }

    /// <summary>
    /// Matching is exact and case-sensitive against seven symbols; anything else, including an
    /// empty string, throws with the symbol in the message. Evaluate turns a null operator into ""
    /// before calling, so that case reaches the throw as well.
    /// </summary>
    public static BinaryOperator ParseOperator(string symbol) {
	    if (symbol.Equals("||"))
	    {
	      return BinaryOperator.Concat;
	    }
	    if (symbol.Equals("+"))
	    {
	      return BinaryOperator.Add;
	    }
	    if (symbol.Equals("-"))
	    {
	      return BinaryOperator.Sub;
	    }
	    if (symbol.Equals("*"))
	    {
	      return BinaryOperator.Mul;
	    }
	    if (symbol.Equals("/"))
	    {
	      return BinaryOperator.Div;
	    }
	    if (symbol.Equals("%"))
	    {
	      return BinaryOperator.Mod;
	    }
	    if (symbol.Equals("&"))
	    {
	      return BinaryOperator.Uni;
	    }
	    throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Invalid expression syntax {0}.", new object[]
	    {
	      symbol
	    }));
    }

    /// <summary>
    /// Returns true whatever the arguments or compact setting.
    /// </summary>
    public override bool IsDeterministic() {
	    return true;
    }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    // Three arguments are operator, left operand and right operand; with one or two arguments
	    // only args[0] is used, as an expression or a plain value.
	    if (args.Length == 3)
	    {
	      // String concatenation turns any non-null operator into its text form, and null becomes
	      // "", which ParseOperator rejects.
	      string operatorText = (args[0] != null) ? ("" + args[0]) : "";
	      BinaryOperator op = ExprFunction.ParseOperator(operatorText);
	      ColumnMeta left;
	      // An operand for which g returns true becomes a ColumnMeta of ValueKind.Null instead of
	      // going through DataTypeMapper.W, so BinaryExpression.M always receives two ColumnMeta
	      // values.
	      if (g(args[1]))
	      {
	        left = new ColumnMeta(ValueKind.Null, null);
	      }
	      else
	      {
	        left = DataTypeMapper.W(args[1]);
	      }
	      ColumnMeta right;
	      if (g(args[2]))
	      {
	        right = new ColumnMeta(ValueKind.Null, null);
	      }
	      else
	      {
	        right = DataTypeMapper.W(args[2]);
	      }
	      ColumnMeta result = BinaryExpression.M(op, left, right);
	      // A result of ValueKind.Null is returned as a plain null; anything else is unwrapped
	      // with O().
	      if (result.n() == ValueKind.Null)
	      {
	        return null;
	      }
	      return result.O();
	    }
	    else
	    {
	      // Only strings are parsed; numbers, dates and other objects skip this block and are
	      // returned unchanged at the end.
	      if (args[0] is string)
	      {
	        string expression = (string)args[0];
	        // When StringUtil.yv returns true for the text, it is returned as is, without parsing.
	        if (StringUtil.yv(expression))
	        {
	          return expression;
	        }
	        try
	        {
	          // The parsed expression is evaluated through i(null); the context parameter of
	          // Evaluate is not passed on.
	          return ExpressionParser.J(expression).i(null);
	        }
	        catch (ParseException parseError)
	        {
	          // The marker starts empty and gains content only when v() is above 0: the expression
	          // wrapped in StringUtil.j on both sides, then v() - 1 spaces and a caret, so v() of
	          // 5 gives four spaces followed by ^; with v() of 0 or less the message carries an
	          // empty marker.
	          string marker = "";
	          if (parseError.v() > 0)
	          {
	            marker = marker + StringUtil.j + expression + StringUtil.j;
	            for (int i = 0; i < parseError.v() - 1; i++)
	            {
	              marker += " ";
	            }
	            marker += "^";
	          }
		        throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Invalid expression syntax {0}.", new object[]
		        {
		          marker
		        }));
	        }
	      }
	      return args[0];
	    }
    }

    /// <summary>
    /// Works out the result code for an EXPR call from its argument descriptors; it starts at -99,
    /// the code the constructor passes to the base, and stays there unless one of the two shapes
    /// below matches.
    /// </summary>
    public override IProvider BuildDescriptor(IProvider[] arguments) {
			int resultType = -99;
	    // Only a three-argument call whose first argument has a handle is inspected; the operator
	    // text comes from that handle's i(null), and a ParseOperator failure is rethrown as a
	    // SinkException carrying StringUtil.vb of the error.
	    if (arguments.Length == 3 && arguments[0].GetHandle() != null)
	    {
	      BinaryOperator op;
	      try
	      {
	        op = ExprFunction.ParseOperator(arguments[0].GetHandle().i(null));
	      }
	      catch (Exception error)
	      {
	        throw new SinkException("", StringUtil.vb(error));
	      }
	      // Concat always gives 16. Add gives 16 when either operand reports 16, checked as left
	      // handle X(), right handle X(), left item v(), then right item v(), and 8 otherwise;
	      // every other operator gives 8. So '+' with a left handle reporting 16 yields 16, and
	      // '*' yields 8 whatever the operands.
	      if (op == BinaryOperator.Concat)
	      {
	        resultType = 16;
	      }
	      else
	      {
	        if (op == BinaryOperator.Add)
	        {
	          if ((arguments[1].GetHandle() != null && arguments[1].GetHandle().X() == 16) || (arguments[2].GetHandle() != null && arguments[2].GetHandle().X() == 16))
	          {
	            resultType = 16;
	          }
	          else
	          {
	            if (arguments[1].GetItem() != null && arguments[1].GetItem().v() == 16)
	            {
	              resultType = 16;
	            }
	            else
	            {
	              if (arguments[2].GetItem() != null && arguments[2].GetItem().v() == 16)
	              {
	                resultType = 16;
	              }
	              else
	              {
	                resultType = 8;
	              }
	            }
	          }
	        }
	        else
	        {
	          resultType = 8;
	        }
	      }
	    }
	    else
	    {
	      // A one-argument call copies the code from its argument's item v(); two arguments, or a
	      // missing item, leave -99.
	      if (arguments.Length == 1 && arguments[0].GetItem() != null)
	      {
	        resultType = arguments[0].GetItem().v();
	      }
	    }
	    // resultType fills the eighth constructor position; the other arguments are the same on
	    // every call apart from the two values returned by oK().
	    IProvider descriptor = new ConnectionContext(new ExtendedDescriptor(-1, "", "", "", "", oK(), oK(), resultType, 0, 0, 0, 0, false, false,
	      false, true, true, false, false, null, null, null), null);
	    return descriptor;
    }
  }
 
	internal class FirstDayOfMonthFunction : FunctionBase
	{
    public FirstDayOfMonthFunction() : base("FDMONTH", 6, 1, 2) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    // There is no g check here, so the argument always goes through ValueCast.lx, with
	    // DateTimeValue.S() as its second argument.
	    DateTimeValue date = ValueCast.lx(args[0], DateTimeValue.S());
	    int offset;
	    // The optional offset goes through ValueCast.lP and then to Y before p() and B() are read;
	    // the result always takes day 1 from the constructor.
	    if (args.Length >= 2)
	    {
	      offset = ValueCast.lP(args[1], 0);
	      date.Y(offset);
	    }
	    DateTimeValue firstDay = new DateTimeValue(date.p(), date.B(), 1);
	    
	    return firstDay;
    }
  }	
	internal class FirstDayOfQuarterFunction : FunctionBase
	{
    public FirstDayOfQuarterFunction() : base("FDQUARTER", 6, 1, 2) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    DateTimeValue date = ValueCast.lx(args[0], DateTimeValue.S());
      int offset;
	    if (args.Length >= 2)
	    {
	      offset = ValueCast.lP(args[1], 0);
	      // The quarter offset is multiplied by 3 before Y, so 1 passes 3 and -2 passes -6.
	      date.Y(offset * 3);
	    }
      // Multiplication and % bind left to right, so this is (-(B() - 1)) % 3, and C# % keeps the
      // dividend's sign: B() of 1, 4, 7 or 10 gives 0, B() of 5 gives -4 % 3 = -1, and B() of 12
      // gives -11 % 3 = -2. B() is read after the offset has been applied.
      date.Y(-1 * (date.B() - 1) % 3);
	    DateTimeValue firstDay = new DateTimeValue(date.p(), date.B(), 1);
	    
	    return firstDay;
    }
  }	
	internal class FirstDayOfWeekFunction : FunctionBase
	{
    public FirstDayOfWeekFunction() : base("FDWEEK", 6, 1, 2) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    DateTimeValue date = ValueCast.lx(args[0], DateTimeValue.S());
	    // t first receives the negated Z() and only then 7 * offset, so an offset of 2 passes 14
	    // and -1 passes -7; the result is rebuilt from p(), B() and M() with the three-argument
	    // constructor.
	    date.t(-date.Z());
	    int offset;
	    if (args.Length >= 2)
	    {
	      offset = ValueCast.lP(args[1], 0);
	      date.t(7 * offset);
	    }
	    DateTimeValue firstDay  = new DateTimeValue(date.p(), date.B(), date.M());

	    return firstDay;
    }
  }	
	internal class FileModifiedTimeFunction : FunctionBase
	{
    public FileModifiedTimeFunction() : base("FILEMODIFIEDTIME", 6, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    // Checks run in a fixed order: empty text, the StringUtil.O transform, FileSource
	    // construction, then O() and cf() on the file. Every failure throws the same "URI is
	    // invalid" message, and FILESIZE repeats the same sequence.
	    string path = ValueCast.ll(args[0], null);
	    if (StringUtil.yv(path))
	    {
        // This first failure fills the message with an empty string rather than the given text;
        // later failures insert the transformed path.
        throw ResourceMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[]
        {
          ""
        });
	    }
	    path =  StringUtil.O(path);
	    FileSource file;
	    try
	    {
	      file = new FileSource(path);
	    }
	    catch (Exception)
	    {
        throw ResourceMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[]
        {
          path
        });
	    }
	    if (file == null || !file.O() || !file.cf())
	    {
        throw ResourceMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[]
        {
          path
        });
	    }
	    // The value from q() goes through DateTimeValue.f with false as its second argument, and
	    // t() of that result is returned.
	    long modified = file.q();
	    return DateTimeValue.f(modified, false).t();
    }
  }
 
	internal class FileSizeFunction : FunctionBase
	{
    public FileSizeFunction() : base("FILESIZE", 12, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    string path = ValueCast.ll(args[0], null);
	    if (StringUtil.yv(path))
	    {
	      throw ResourceMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[]
	      {
	        ""
	      });
	    }
	    path =  StringUtil.O(path);
	    FileSource file;
	    try
	    {
	      file = new FileSource(path);
	    }
	    catch (Exception)
	    {
	      throw ResourceMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[]
	      {
	        path
	      });
	    }
	    if (!file.O() || !file.cf())
	    {
	      throw ResourceMessages2.CreateException("Function", "The URI is invalid '{0}'.", new object[]
	      {
	        path
	      });
	    }

	    // Returns u() of the file directly, with no conversion.
	    return file.u();
    }
  }
 
	internal class FloorFunction : FunctionBase
	{
    public FloorFunction() : base("FLOOR", 11, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0])) { return null; }
	    
	    double value = ValueCast.lm(args[0], 0d);
	    
	    // Math.Floor rounds toward negative infinity, so 2.7 gives 2 and -2.5 gives -3; that
	    // double then goes through ValueCast.lP with 0 as its second argument.
	    return ValueCast.lP(Math.Floor(value), 0);
    }
  }
 
	internal class FormatFunction : FunctionBase
	{
    /// <summary>
    /// Two arguments are value and output format; three are value, input format and output format,
    /// and the input format is used only when the value is a string.
    /// </summary>
    public FormatFunction() : base("FORMAT", 16, 2, 3) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    object value = args[0];
	    if (g(value))
	    {
	      return null;
	    }
	    string text = null;
	    string inputFormat = null;
	    if (args.Length > 2)
	    {
	      inputFormat = ValueCast.ll(args[1], null);
	      text = ValueCast.ll(args[2], null);
	    }
	    else
	    {
	      text = ValueCast.ll(args[1], null);
	    }
	    // A string is first tried as a date, parsed with the input format when one is given and
	    // with DateTimeValue.L otherwise; any exception from parsing or formatting is swallowed,
	    // and the value falls through to the number path.
	    if (value is string)
	    {
	      try
	      {
	        DateTimeValue date;
	        if (inputFormat != null)
	        {
	          date = DateTimeValue.t((string)value, inputFormat);
	        }
	        else
	        {
	          date = DateTimeValue.L((string)value);
	        }
	        return date.rD(text);
	      }
	      catch (Exception)
	      {
	      }
	    }
	    else
	    {
	      // A DateTimeValue is formatted directly, and any input format is ignored.
	      if (value is DateTimeValue)
	      {
	        return ((DateTimeValue)value).rD(text);
	      }
	    }
	    // Any other value is formatted as a number when its ToString text parses as a decimal
	    // under NumberStyles.Any in the invariant culture; 42 with "000" gives "042". Text that
	    // does not parse is returned as the original object, unformatted.
	    string valueText = value.ToString();
	    decimal number;
	    if (!decimal.TryParse(valueText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number))
	    {
	      return value;
	    }
	    return number.ToString(text);
    }
  }
 
	internal class FromDaysFunction : FunctionBase
	{
    /// <summary>
    /// Lower bound for the day count: inputs below it throw, and for inputs at or above it the
    /// difference from this value is what t receives, so 578101 passes 0 and 578111 passes 10.
    /// </summary>
    private static int GregorianStartDays = 578101;

    public FromDaysFunction() : base("FROM_DAYS", 5, 1, 1) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    if (g(args[0]))
	    {
	      return null;
	    }
	    int days = ValueCast.lP(args[0], 0);
	    // A new value is built on each call, so the changes made through t and QC below touch no
	    // shared state.
	    DateTimeValue date = new DateTimeValue(1582, 10, 15, 0, 0, 0);
	    if (days >= GregorianStartDays)
	    {
	      date.t(days - GregorianStartDays);
	      date.QC(1);
	      return date;
	    }
		  throw ResourceMessages2.CreateException("Function", "The date should not be earlier than 1582-10-15, since the FROM_DAYS function is not reliable for date earlier than 1582-10-15.");
    }
  }	
	internal class FromUnixTimeFunction : FunctionBase
	{
    public FromUnixTimeFunction() : base("FROM_UNIXTIME", 6, 1, 2) { }

    public override object Evaluate(EvaluationContextBase context, object[] args) {
	    L(args);
	    // A null input yields null.
	    if (g(args[0])) { return null; }
	    // ValueCast.lr gets -1L as its second argument; the optional second function argument is
	    // read through ValueCast.lo with true, and when that flag is true the number is multiplied
	    // by 1000 before conversion.
	    long time = ValueCast.lr(args[0], -1L);
        bool inSeconds = true;
        if (args.Length > 1)
        {
          inSeconds = ValueCast.lo(args[1], true);
        }
        // With the flag true, 1 becomes 1000 milliseconds, one second after the epoch; with the
        // flag false, 1500 stays 1500 milliseconds, one and a half seconds after it.
        if (inSeconds)
        {
          time *= 1000;
        }
  	    return FromUnixMilliseconds(time);
		
    }

    /// <summary>
    /// The epoch is built with DateTimeKind.Utc, so results are measured in UTC;
    /// DateTime.AddMilliseconds throws ArgumentOutOfRangeException when the result leaves the
    /// DateTime range, and that or any other exception is rethrown as a Function exception keeping
    /// only its message.
    /// </summary>
    private DateTimeValue FromUnixMilliseconds(long milliseconds) {
	    try
	    {
	      DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	      return new DateTimeValue(epoch.AddMilliseconds(milliseconds));
	    }
	    catch (Exception error)
	    {
		    throw ResourceMessages2.CreateException("Function", error.Message);
	    }
    }
  }
}
