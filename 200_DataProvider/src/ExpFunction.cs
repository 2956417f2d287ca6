using System;

namespace DataProvider {
  class ExpFunction : ScalarFunction {
    public ExpFunction()
      : base("EXP", 8, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      float value = Functions.makeFloat(parms[0], 1f);

      // The input is read as float first, so large or fine-grained inputs lose precision before
      // exponentiation.
      return Math.Pow(Math.E, value);
    }
  }
}
