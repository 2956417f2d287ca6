/*
 * Supplies message text for function errors and builds the exceptions the scalar functions throw.
 * A single instance, created by the static constructor, is handed to CoreInitializer.D and to
 * ErrorRecordBuilder as the IStringTransform. Its Localize method maps a template through a table
 * in which every key maps to identical text. CreateException is the path the functions in this
 * document use. CreateError and CreateErrorWithCode instead build an ErrorRecord tagged
 * ErrorCode.Function with a numeric code and hand it to ExceptionFactory.r.
 */
namespace QueryRewriting
{
  class FunctionErrors : IStringTransform
  {
    /// <summary>
    /// The language runs a static constructor before any static member is accessed, so Instance is
    /// set before any CreateException call reads it.
    /// </summary>
    static FunctionErrors()
    {
      Instance = new FunctionErrors();
    }

    //==========================================================================
    protected FunctionErrors()
    {
      // The field initializer that sets messages to null runs before this body, so the table built
      // here is the one Localize reads.
      messages=new LookupTable<string, string>();

      // The keys reproduce the callers' templates character for character, punctuation included.
      // For example, the SHORT cast entry has no final period and the date-part-string entry ends
      // in a comma. Callers pass the function name after the template, then the values for {1} and
      // {2}.
      messages.j("Function '{0}': The parameter is not a valid value.", "Function '{0}': The parameter is not a valid value.");
      messages.j("Function '{0}': Convert String to Date fail.", "Function '{0}': Convert String to Date fail.");
      messages.j("Function '{0}': {1}  For xpath = {2}.", "Function '{0}': {1}  For xpath = {2}.");
      messages.j("Function '{0}': Invalid path :{1}, {2}.", "Function '{0}': Invalid path :{1}, {2}.");
      // ExpressionFunction uses this entry for both a rejected operator token and the caret marker
      // built from a parse error position.
      messages.j("Function '{0}': Invalid expression syntax {1}.", "Function '{0}': Invalid expression syntax {1}.");
      messages.j("Function '{0}': The value {1} is not a numeric.", "Function '{0}': The value {1} is not a numeric.");
      messages.j("Function '{0}': The parameters can't be null.", "Function '{0}': The parameters can't be null.");
      messages.j("Function '{0}': You must set {1} to {2} parameters.", "Function '{0}': You must set {1} to {2} parameters.");
      messages.j("Function '{0}': It doesn't support to convert the '{1}' to '{2}'.", "Function '{0}': It doesn't support to convert the '{1}' to '{2}'.");
      messages.j("Function '{0}': You must set one parameter.", "Function '{0}': You must set one parameter.");
      messages.j("Function '{0}': Two parameters are required.", "Function '{0}': Two parameters are required.");
      messages.j("Function '{0}': You must set three parameters.", "Function '{0}': You must set three parameters.");
      messages.j("Function '{0}': You must set four parameters.", "Function '{0}': You must set four parameters.");
      messages.j("Function '{0}': You must set five parameters.", "Function '{0}': You must set five parameters.");
      messages.j("Function '{0}': You must set seven parameters.", "Function '{0}': You must set seven parameters.");
      messages.j("Function '{0}': Eight parameters are required.", "Function '{0}': Eight parameters are required.");
      messages.j("Function '{0}': At least one parameter is required.", "Function '{0}': At least one parameter is required.");
      messages.j("Function '{0}': You must set at least two parameters.", "Function '{0}': You must set at least two parameters.");
      messages.j("Function '{0}': You must set two parameters.", "Function '{0}': You must set two parameters.");
      messages.j("Function '{0}': You can set at most three parameters.", "Function '{0}': You can set at most three parameters.");
      messages.j("Function '{0}': You must provide a number to convert.", "Function '{0}': You must provide a number to convert.");
      messages.j("Function '{0}': You must specify a positive number for the length.", "Function '{0}': You must specify a positive number for the length.");
      messages.j("Function '{0}': You must provide a positive number for the decimal parameter.", "Function '{0}': You must provide a positive number for the decimal parameter.");
      messages.j("Function '{0}': You must specify an integer for the start position.", "Function '{0}': You must specify an integer for the start position.");
      messages.j("Function '{0}': You must specify an integer for the length.", "Function '{0}': You must specify an integer for the length.");
      messages.j("Function '{0}': You must provide a positive number for the repeat count.", "Function '{0}': You must provide a positive number for the repeat count.");
      messages.j("Function '{0}': The count value requires a positive number.", "Function '{0}': The count value requires a positive number.");
      messages.j("Function '{0}': You must provide a positive number for the characters to count.", "Function '{0}': You must provide a positive number for the characters to count.");
      messages.j("Function '{0}': Year is not a valid value.", "Function '{0}': Year is not a valid value.");
      messages.j("Function '{0}': Month is not a valid value.", "Function '{0}': Month is not a valid value.");
      messages.j("Function '{0}': Day is not a valid value.", "Function '{0}': Day is not a valid value.");
      // ExtractFunction uses this entry when the date-part argument is null-like or converts to an
      // empty string.
      messages.j("Function '{0}': The date part cannot be null.", "Function '{0}': The date part cannot be null.");
      messages.j("Function '{0}': Invalid date-time string.", "Function '{0}': Invalid date-time string.");
      messages.j("Function '{0}': TZoffset is not yet supported.", "Function '{0}': TZoffset is not yet supported.");
      messages.j("Function '{0}': No parameters are accepted.", "Function '{0}': No parameters are accepted.");
      messages.j("Function '{0}': Invalid date-part string.", "Function '{0}': Invalid date-part string.");
      messages.j("Function '{0}': The datefirst parameter must be an integer from 1 to 7.", "Function '{0}': The datefirst parameter must be an integer from 1 to 7.");
      messages.j("Function '{0}': Hour is not a valid value.", "Function '{0}': Hour is not a valid value.");
      messages.j("Function '{0}': Seconds is not a valid value.", "Function '{0}': Seconds is not a valid value.");
      messages.j("Function '{0}': Minutes is not a valid value.", "Function '{0}': Minutes is not a valid value.");
      messages.j("Function '{0}': Fraction is not valid.", "Function '{0}': Fraction is not valid.");
      messages.j("Function '{0}': Precision parameter is not valid.", "Function '{0}': Precision parameter is not valid.");
      messages.j("Function '{0}': Milliseconds are not a valid value.", "Function '{0}': Milliseconds are not a valid value.");
      messages.j("Function '{0}': The value for start_date is not a valid date.", "Function '{0}': The value for start_date is not a valid date.");
      messages.j("Function '{0}': The value for month_to_add must be an integer.", "Function '{0}': The value for month_to_add must be an integer.");
      messages.j("Function '{0}': Value of hour does not fall into the valid range.", "Function '{0}': Value of hour does not fall into the valid range.");
      messages.j("Function '{0}': Value of minute does not fall into the valid range.", "Function '{0}': Value of minute does not fall into the valid range.");
      messages.j("Function '{0}': Value of seconds does not fall into the valid range.", "Function '{0}': Value of seconds does not fall into the valid range.");
      messages.j("Function '{0}': Value of precision does not fall into the valid range.", "Function '{0}': Value of precision does not fall into the valid range.");
      messages.j("Function '{0}': The value is not a valid datetime. Provided [{1}].", "Function '{0}': The value is not a valid datetime. Provided [{1}].");
      messages.j("Function '{0}': Year is not yet supported.", "Function '{0}': Year is not yet supported.");
      messages.j("Function '{0}': Quarter is not yet supported.", "Function '{0}': Quarter is not yet supported.");
      messages.j("Function '{0}': Month is not yet supported.", "Function '{0}': Month is not yet supported.");
      messages.j("Function '{0}': Dayofyear is not yet supported.", "Function '{0}': Dayofyear is not yet supported.");
      messages.j("Function '{0}': Week is not yet supported.", "Function '{0}': Week is not yet supported.");
      messages.j("Function '{0}': Weekday is not yet supported.", "Function '{0}': Weekday is not yet supported.");
      messages.j("Function '{0}': Microsecond is not yet supported.", "Function '{0}': Microsecond is not yet supported.");
      messages.j("Function '{0}': Nanosecond is not yet supported.", "Function '{0}': Nanosecond is not yet supported.");
      messages.j("Function '{0}': Invalid date part string [{1}],", "Function '{0}': Invalid date part string [{1}],");
      messages.j("Function '{0}': The first parameter is invalid, please make sure the first parameter is quoted.", "Function '{0}': The first parameter is invalid, please make sure the first parameter is quoted.");
      messages.j("Function '{0}': Wrong interval specified.", "Function '{0}': Wrong interval specified.");
      messages.j("Function '{0}': Invalid dataTypes.", "Function '{0}': Invalid dataTypes.");
      messages.j("Function '{0}': The format '{1}' is not yet supported.", "Function '{0}': The format '{1}' is not yet supported.");
      messages.j("Function '{0}': The parameter is not a numeric.", "Function '{0}': The parameter is not a numeric.");
      // Both file functions use this entry. They pass an empty string as {1} for an empty path,
      // and otherwise the path after StringUtil.h.
      messages.j("Function '{0}': The URI is invalid '{1}'.", "Function '{0}': The URI is invalid '{1}'.");
      messages.j("Function '{0}': The value '{1}' can't be cast to LONG.", "Function '{0}': The value '{1}' can't be cast to LONG.");
      messages.j("Function '{0}': The value '{1}' can't be cast to INTEGER.", "Function '{0}': The value '{1}' can't be cast to INTEGER.");
      messages.j("Function '{0}': The value '{1}' can't be cast to SHORT", "Function '{0}': The value '{1}' can't be cast to SHORT");
      messages.j("Function '{0}': Wrong list of parameters in the aggregate function.", "Function '{0}': Wrong list of parameters in the aggregate function.");
      // FromDaysFunction throws with a differently worded 1582-10-15 template, which is not among
      // these keys.
      messages.j("Function '{0}': The parameter '{1}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the function is not reliable.", "Function '{0}': The parameter '{1}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the function is not reliable.");
      messages.j("Function '{0}': The parameter is not valid.", "Function '{0}': The parameter is not valid.");
      messages.j("Function '{0}': The first parameter is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", "Function '{0}': The first parameter is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
      // ExtractFunction uses this entry with the function name and the lower-cased part name that
      // was not found.
      messages.j("Function '{0}': The parameter '{1}' is not supported!", "Function '{0}': The parameter '{1}' is not supported!");
      messages.j("Function '{0}': The count ({1}) is greater than the max column size ({2}).", "Function '{0}': The count ({1}) is greater than the max column size ({2}).");
      messages.j("Function '{0}': Position is out of range for the expression.", "Function '{0}': Position is out of range for the expression.");
      messages.j("Function '{0}': Invalid match type character: '{1}'. Valid characters are 'c', 'i', 'm', 'n', 'x'.", "Function '{0}': Invalid match type character: '{1}'. Valid characters are 'c', 'i', 'm', 'n', 'x'.");
    }

    //==========================================================================
    public string Localize(string a,string b)
    {
      // b is returned unchanged unless a equals CoreInitializer.O and StringUtil.uu is false for
      // the looked-up text. In that case the looked-up text is returned, and for every entry in
      // this table it equals b.
      string c1 = b;
      if(a.Equals(CoreInitializer.O))
      {
        string localized = messages.t(b);
        if(!StringUtil.uu(localized))
        {
          c1 = localized ;
        }
      }
      string aa = c1;

      return aa;
    }

    //==========================================================================
    public static CodedException CreateException(string category, string message, params object[] args)
    {
      // Passes the singleton, the category, the template and the arguments to CoreInitializer.D
      // and returns the resulting exception. The callers in this document throw it themselves.
      CodedException n = CoreInitializer.D(Instance,category,message,args);
      return n;
    }

    //==========================================================================
    public static EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder CreateErrorRecord(string category, params object[] args)
    {
      // Unlike CreateException, this method takes no separate template. Its category parameter
      // goes to SetMessageCategory together with the singleton and the arguments, and the unbuilt
      // builder is returned so that callers can chain further settings.
      EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder n = new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessageCategory(FunctionErrors.Instance,category, args);
      return n;
    }

    //==========================================================================
    public static CodedException CreateError(string category, params object[] args)
    {
      // Equivalent to CreateErrorWithCode with code 0.
      CodedException n = CreateErrorWithCode(0,category,args);
      return n;
    }

    //==========================================================================
    public static CodedException CreateErrorWithCode(int code,string category, params object[] args)
    {
      // The record is tagged with ErrorCode.Function and the given code before Build.
      // ExceptionFactory.r then turns the built record into the returned CodedException.
      CodedException n = ExceptionFactory.r(CreateErrorRecord(category,args).SetSource(ErrorCode.Function).SetCode(code).Build());
      return n;
    }

    //==========================================================================
    public static FunctionErrors Instance;

    /// <summary>
    /// Written only by the constructor and read only by Localize.
    /// </summary>
    private LookupTable<string,string> messages = null;
  }
}
