/*
 * Builds a date from year, month and day arguments. It returns null if any of the three is null,
 * and throws when a part is out of range before the result is constructed.
 */
using System.Data;
using EvdeFen.EpicorERP;

namespace ue240u
{
  class Function_DATEFROMPARTS : ue240u.Clr
  {
    public Function_DATEFROMPARTS() : base("DATEFROMPARTS", 5, 3, 3)
    {
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
      Validate(a_args);
      if (IsArgNull(a_args[0]) || IsArgNull(a_args[1]) || IsArgNull(a_args[2])) {
        return null;
      }
      int year  = K.SqlInt32Value(a_args[0], 0);
      int month = K.SqlInt32Value(a_args[1], 0);
      int day   = K.SqlInt32Value(a_args[2], 0);
      if (year < 0) {
        throw Res.CreateException("Function", Res.GetString("Year is not a valid value.", new object[0]), new object[0]);
      }

      if (month < 1 || month > 12) {
        throw Res.CreateException("Function", Res.GetString("Month is not a valid value.", new object[0]), new object[0]);
      }

      // Day is checked only against 1..31, not against the length of the chosen month. For
      // example, month 2 with day 30 passes here and goes on to the FH constructor.
      if (day <= 0 || day > 31) {
        throw Res.CreateException("Function", Res.GetString("Day is not a valid value.", new object[0]), new object[0]);
      }
      FH result = new FH(year, month, day);
      return result;
    }
  }
}
