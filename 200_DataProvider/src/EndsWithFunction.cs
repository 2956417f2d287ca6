using System;

namespace DataProvider {
  /// <summary>
  /// This function returns 1 if the second string is found at the end
  /// of the first string, 0 if not.
  /// </summary>
  class EndsWithFunction : ScalarFunction {
    public EndsWithFunction()
      : base("ENDSWITH", 11, 2, 2) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      // Null on either side returns 0, not null.
      if (this.IsTrueValue(parms[0]) || this.IsTrueValue(parms[1])) {
        return 0;
      }

      string str1 = Functions.makeString(parms[0], "");
      string str2 = Functions.makeString(parms[1], "");

      // Case is ignored using the current culture, so results can differ between locales.
      return str1.EndsWith(str2, StringComparison.CurrentCultureIgnoreCase)
          ? 1
          : 0;
    }
  }
}
