/*
 * Implements DEGREES by multiplying the numeric argument by 180/π, so π radians gives 180. It
 * returns null when IsTrueValue holds for the argument.
 */
namespace DataProvider {
  class DegreesFunction : ScalarFunction {
    public DegreesFunction()
      : base("DEGREES", 8, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      double value = Functions.makeDecimal(parms[0], 0d);

      return (value * 57.29577951308232d);
    }
  }
}
