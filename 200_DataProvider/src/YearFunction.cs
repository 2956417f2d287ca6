/*
 * Returns date.p() for one date argument read by Functions.ToDate, which falls back to new
 * DateTimeParser(); it returns null when IsTrueValue holds for the argument.
 */
namespace DataProvider
{
  internal class YearFunction : ScalarFunction
  {
    public YearFunction() : base("YEAR", 11, 1, 1)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if (this.IsTrueValue(args[0]))
      {
        return null;
      }
      DateTimeParser date = Functions.ToDate(args[0], new DateTimeParser());
      return date.p();
    }
  }
}
