using System.Globalization;

namespace DataProvider {
  /// <summary>
  /// This class will format the input according to the given format template.
  /// 
  /// If an input is not a number, string, or date, the provided input
  /// value will be returned directly.  (Unchanged).
  /// 
  /// This only supports limited formatting for Strings, Dates, or Numbers.
  /// </summary>
  class FormatFunction : ScalarFunction {

    /// <summary>
    /// Create a FORMAT function object
    /// </summary>
    public FormatFunction()
      : base("FORMAT", 16, 2, 3) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      object input = parms[0];

      if (this.IsTrueValue(input)) {
        return null;
      }

      string format = null;
      string culture = null;

      // Three arguments are (value, culture, format); two are (value, format).
      if (parms.Length > 2) {
        culture = Functions.makeString(parms[1], null);
        format = Functions.makeString(parms[2], null);
      }
      else {
        format = Functions.makeString(parms[1], null);
      }

      // Text is tried as a date first; if parsing or formatting throws, it is retried as a number.
      if (input is string) {
        try {
          DateValue date;

          if (culture != null) {
            date = DateValue.parse((string)input, culture);
          }
          else {
            date = DateValue.parse((string)input);
          }

          return date.toString(format);
        }
        catch {
          // try as a number.
        }
      }
      else if (input is DateValue) {
        return ((DateValue)input).toString(format);
      }

      string inText = input.ToString();

      // Numbers parse with invariant culture, but ToString(format) uses the current culture.
      if (decimal.TryParse(inText, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal val)) {
        return val.ToString(format);
      }

      // Input that is neither a date nor a number is returned unchanged.
      return input;
    }
  }
}
