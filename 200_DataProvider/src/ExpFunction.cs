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

      double value = Functions.ReadDouble(parms[0], 1d);

      // The input is read as a double, so it keeps full precision before exponentiation.
      return Math.Pow(Math.E, value);
    }
  }
}
