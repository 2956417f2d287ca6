/*
 * Implements FLOOR: rounds the numeric argument down with Math.Floor and converts it to an int, so
 * -2.5 gives -3 and 2.9 gives 2. It returns null when IsTrueValue holds for the argument.
 */
using System;

namespace DataProvider {
  class FloorFunction : ScalarFunction {
    public FloorFunction()
      : base("FLOOR", 11, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      double value = Functions.makeDecimal(parms[0], 0d);

      return Functions.makeInt((object)Math.Floor(value), 0);
    }
  }
}
