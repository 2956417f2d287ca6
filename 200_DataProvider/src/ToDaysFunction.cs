/*
 * Turns one date argument into an int: date.m(GregorianStart, 0), cast to int, plus the constant
 * DayOffset. A null date gives null, and dates whose s() value is below that of 1582-10-15 throw.
 */
namespace DataProvider
{
  internal class ToDaysFunction : ScalarFunction
  {
    private const int DayOffset = 0x8d235;
    private static DateTimeParser GregorianStart = new DateTimeParser(0x62e, 0xa, 0xf, 0, 0, 0);

    public ToDaysFunction() : base("TO_DAYS", 11, 1, 1)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      DateTimeParser date = Functions.ToDate(args[0], null);
      if (date == null)
      {
        return null;
      }
      // GregorianStart is built from 1582, 10, 15, the date named in the message.
      if (date.s() < ToDaysFunction.GregorianStart.s())
      {
        throw ErrorMessages2.CreateException("Function", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", new object[] { date.ToString() });
      }
      return (int) date.m(ToDaysFunction.GregorianStart, 0) + DayOffset;
    }
  }
}
