/*
 * Implements DATEPART, where parms[0] names a date part, parms[1] gives the date and an optional
 * parms[2] gives a datefirst value from 1 to 7. The static constructor fills the alias table
 * dates, adding ISO week, ISO weekday and ISO year as codes 14 to 16 on top of the DATENAME
 * spellings. nB validates the part name, obtains a jr, validates and shifts datefirst, and then
 * returns the component chosen by the part code. Only the week and weekday cases read the shifted
 * datefirst.
 */
using System;
using System.Globalization;

namespace dorlatix
{
  /// <summary>
  /// Class for the Datepart function.
  /// </summary>
	internal class DatePartFunction : Bq
  {
    private static xOG dates;

    /// <summary>
    /// Constructs a new DATEPART function.
    /// </summary>
    public DatePartFunction() 
      : base("DATEPART", 11, 2, 3)
	{
    }

    static DatePartFunction()
    {
      DatePartFunction.dates = new xOG();
      DatePartFunction.dates.b("year", 0);
      DatePartFunction.dates.b("yy", 0);
      DatePartFunction.dates.b("yyyy", 0);
      DatePartFunction.dates.b("quarter", 1);
      DatePartFunction.dates.b("qq", 1);
      DatePartFunction.dates.b("q", 1);
      DatePartFunction.dates.b("month", 2);
      DatePartFunction.dates.b("mm", 2);
      DatePartFunction.dates.b("m", 2);
      DatePartFunction.dates.b("dayofyear", 3);
      DatePartFunction.dates.b("dy", 3);
      DatePartFunction.dates.b("y", 3);
      DatePartFunction.dates.b("day", 4);
      DatePartFunction.dates.b("dd", 4);
      DatePartFunction.dates.b("d", 4);
      DatePartFunction.dates.b("week", 5);
      DatePartFunction.dates.b("wk", 5);
      DatePartFunction.dates.b("ww", 5);
      DatePartFunction.dates.b("weekday", 6);
      DatePartFunction.dates.b("dw", 6);
      DatePartFunction.dates.b("hour", 7);
      DatePartFunction.dates.b("hh", 7);
      DatePartFunction.dates.b("minute", 8);
      DatePartFunction.dates.b("mi", 8);
      DatePartFunction.dates.b("n", 8);
      DatePartFunction.dates.b("second", 9);
      DatePartFunction.dates.b("ss", 9);
      DatePartFunction.dates.b("s", 9);
      DatePartFunction.dates.b("millisecond", 10);
      DatePartFunction.dates.b("ms", 10);
      DatePartFunction.dates.b("microsecond", 11);
      DatePartFunction.dates.b("mcs", 11);
      DatePartFunction.dates.b("nanosecond", 12);
      DatePartFunction.dates.b("ns", 12);
      DatePartFunction.dates.b("tzoffset", 13);
      DatePartFunction.dates.b("tz", 13);
      DatePartFunction.dates.b("iso_week", 14);
      DatePartFunction.dates.b("isowk", 14);
      DatePartFunction.dates.b("isoww", 14);
      DatePartFunction.dates.b("isoweek", 14);
      DatePartFunction.dates.b("isodow", 15);
      DatePartFunction.dates.b("isoyear", 16);
    }

    /// <summary>
    /// Returns the date part integer.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Date part integer</returns>
    public override object nB(Zr s, object[] parms)
    {
      u(parms);
      if (Y(parms[0]) || Bq.W.QB(parms[0], null).Length == 0)
        throw FTP.X("Function", FTP.g("The date part cannot be null."));
      string dateParam = Bq.W.QB(parms[0], null).ToLower();
      if (Y(parms[1]))
        return null;
      jr date;
      // A jr argument is used as it is. Anything else goes through QB, and when Yq.Qj holds for
      // that result the function returns null.
      if (parms[1] is jr)
        date = (jr) parms[1];
      else
      {
        string s1 = Bq.W.QB(parms[1], null);
        if (Yq.Qj(s1))
          return null;
        date = Bq.W.Qr(s1, new jr());
      }
      // A missing third argument, or a null from QB, keeps the default of 7. A non-numeric string
      // makes int.Parse throw, which the catch turns into the range error below, and any number
      // outside 1 to 7 gives the same error. This check runs for every date part, not only week
      // and weekday.
      string datefirst = "";
      if (parms.Length > 2)
        datefirst = Bq.W.QB(parms[2], null);
      int df = 7;
      bool isValid = false;
      try
      {
        if (datefirst != null && datefirst.Length > 0)
          df = int.Parse(datefirst);
        if (df >= 1 && df <= 7)
          isValid = true;
      }
      catch (Exception)
      {
        isValid = false;
      }
      if (!isValid)
        throw FTP.X("Function", FTP.g("The datefirst parameter must be an integer from 1 to 7."));
      // Shifts datefirst so that df - 1 is a DayOfWeek index: 7 becomes 1 (Sunday), 1 becomes 2
      // (Monday) and 6 becomes 7 (Saturday).
      df = (df % 7 + 1);
      int dInt = -1;
      if (dates.ContainsKey(dateParam))
        dInt = (int) dates.u(dateParam);
      switch (dInt)
      {
        case 0:
          return date.f();
        case 1:
          return (date.mr() - 1) / 3 + 1;
        case 2:
          return date.mr();
        case 3:
          return date.md();
        case 4:
          return date.mT();
        case 5:
          // Unlike DATENAME, this uses the current culture's calendar, and the first day of the
          // week comes from the shifted df, so the default datefirst of 7 counts weeks from
          // Sunday.
          return "" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.mh(), CalendarWeekRule.FirstDay, (DayOfWeek) (df - 1));
        case 6:
          // Numbers the day relative to df and keeps the result between 1 and 7. With datefirst 1
          // (df 2), DayNum 2 gives 2 - 2 + 1 = 1 and DayNum 1 gives 1 - 2 + 8 = 7. With the
          // default df of 1, the result is DayNum itself.
          int DayNum = date.mC() + 1;
          if (DayNum >= df)
            return DayNum - df + 1;
          else
            return DayNum - df + 8;
        case 7:
          return date.mv();
        case 8:
          return date.mo();
        case 9:
          return date.mg();
        case 10:
          return date.mQ();
        case 11:
          return Yq.H(date.PL(""), 0);
        case 12:
          return Yq.H(date.PL(""), 0);
        case 13:
          throw FTP.X("Function", FTP.g("TZoffset is not yet supported."));
        case 14:
          return date.mk();
        case 15:
          return date.mJ();
        case 16:
          return date.mb();
        default:
          throw FTP.X("Function", FTP.g("Invalid date-part string."));
      }
    }
  }
}
