/*
 * Builds a date-time from seven arguments: year, month, day, hour, minute, second and millisecond.
 * Each argument is converted inside its own try block so a failure reports the part that could not
 * be read. All values are then range-checked and passed together to the seven-part FH constructor.
 */
using System;
using System.Text;
using EvdeFen.EpicorERP;

namespace ue240u
{
  class Function_DATETIMEFROMPARTS : ue240u.Clr
  {
    public Function_DATETIMEFROMPARTS()
      : base("DATETIMEFROMPARTS", 6, 7, 7)
    {
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
      Validate(a_args);
      int year;
      // Conversion errors are caught separately for each argument so the message names the failing
      // part. The range checks run only after all seven arguments are converted.
      try {
        year = K.SqlInt32Value(a_args[0], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Year is not a valid value.", new object[0]), new object[0]);
      }

      int month;
      try {
        month = K.SqlInt32Value(a_args[1], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Month is not a valid value.", new object[0]), new object[0]);
      }

      int day;
      try {
        day = K.SqlInt32Value(a_args[2], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Day is not a valid value.", new object[0]), new object[0]);
      }

      int hour;
      try {
        hour = K.SqlInt32Value(a_args[3], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Hour is not a valid value.", new object[0]), new object[0]);
      }

      int min;
      try {
        min = K.SqlInt32Value(a_args[4], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Minutes is not a valid value.", new object[0]), new object[0]);
      }

      int sec;
      try {
        sec = K.SqlInt32Value(a_args[5], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Seconds is not a valid value.", new object[0]), new object[0]);
      }

      int millisecond;
      try {
        millisecond = K.SqlInt32Value(a_args[6], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Milliseconds are not a valid value.", new object[0]), new object[0]);
      }

      // The same message text is reused for conversion failures and range failures, so the two
      // cannot be told apart from the message alone.
      if (year < 0) {
        throw Res.CreateException("Function", Res.GetString("Year is not a valid value.", new object[0]), new object[0]);
      }

      if (month < 1 || month > 12) {
        throw Res.CreateException("Function", Res.GetString("Month is not a valid value.", new object[0]), new object[0]);
      }

      // Day is checked only against 1..31, not against the length of the month.
      if (day <= 0 || day > 31) {
        throw Res.CreateException("Function", Res.GetString("Day is not a valid value.", new object[0]), new object[0]);
      }

      if (hour < 0 || hour > 23) {
        throw Res.CreateException("Function", Res.GetString("Hour is not a valid value.", new object[0]), new object[0]);
      }

      if (min < 0 || min > 59) {
        throw Res.CreateException("Function", Res.GetString("Minutes is not a valid value.", new object[0]), new object[0]);
      }

      if (sec < 0 || sec > 59) {
        throw Res.CreateException("Function", Res.GetString("Seconds is not a valid value.", new object[0]), new object[0]);
      }

      // Milliseconds must lie in 0..999 and go straight to the constructor. DATETIME2FROMPARTS
      // instead adds its fraction afterwards.
      if (millisecond < 0 || millisecond > 999) {
        throw Res.CreateException("Function", Res.GetString("Milliseconds are not a valid value.", new object[0]), new object[0]);
      }

      FH result = new FH(year, month, day, hour, min, sec, millisecond);
      return result;
    }
  }
}
