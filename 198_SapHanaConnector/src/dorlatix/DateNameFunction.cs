/*
 * Implements DATENAME, which returns one component of the date in parms[1] as a string. The static
 * constructor fills the alias table dates with the DATEADD spellings plus tzoffset and tz. nB maps
 * the lowercased parms[0] to a code and produces the matching component; numeric components become
 * text through string concatenation, and month and weekday names come from PL with a format
 * string.
 */
using System;
using System.Globalization;

namespace dorlatix
{
  /// <summary>
  /// Class for the Datename function.
  /// </summary>
	internal class DateNameFunction : Bq
  {
    private static xOG dates;

    /// <summary>
    /// Constructs a new DATENAME function.
    /// </summary>
    public DateNameFunction() 
      : base("DATENAME", 16, 2, 2)
	{
    }

    static DateNameFunction()
    {
      DateNameFunction.dates = new xOG();
      DateNameFunction.dates.b("year", 0);
      DateNameFunction.dates.b("yy", 0);
      DateNameFunction.dates.b("yyyy", 0);
      DateNameFunction.dates.b("quarter", 1);
      DateNameFunction.dates.b("qq", 1);
      DateNameFunction.dates.b("q", 1);
      DateNameFunction.dates.b("month", 2);
      DateNameFunction.dates.b("mm", 2);
      DateNameFunction.dates.b("m", 2);
      DateNameFunction.dates.b("dayofyear", 3);
      DateNameFunction.dates.b("dy", 3);
      DateNameFunction.dates.b("y", 3);
      DateNameFunction.dates.b("day", 4);
      DateNameFunction.dates.b("dd", 4);
      DateNameFunction.dates.b("d", 4);
      DateNameFunction.dates.b("week", 5);
      DateNameFunction.dates.b("wk", 5);
      DateNameFunction.dates.b("ww", 5);
      DateNameFunction.dates.b("weekday", 6);
      DateNameFunction.dates.b("dw", 6);
      DateNameFunction.dates.b("hour", 7);
      DateNameFunction.dates.b("hh", 7);
      DateNameFunction.dates.b("minute", 8);
      DateNameFunction.dates.b("mi", 8);
      DateNameFunction.dates.b("n", 8);
      DateNameFunction.dates.b("second", 9);
      DateNameFunction.dates.b("ss", 9);
      DateNameFunction.dates.b("s", 9);
      DateNameFunction.dates.b("millisecond", 10);
      DateNameFunction.dates.b("ms", 10);
      DateNameFunction.dates.b("microsecond", 11);
      DateNameFunction.dates.b("mcs", 11);
      DateNameFunction.dates.b("nanosecond", 12);
      DateNameFunction.dates.b("ns", 12);
      DateNameFunction.dates.b("tzoffset", 13);
      DateNameFunction.dates.b("tz", 13);
    }

    /// <summary>
    /// Returns the date part string.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Date part string</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      // The date part is checked before the date, so an empty or Y part throws even in cases where
      // the date alone would have produced null.
      if (Y(parms[0]) || Bq.W.QB(parms[0], null).Length == 0)
        throw FTP.X("Function", FTP.g("The date part cannot be null."));
      if (Y(parms[1]))
        return null;

      // The date always passes through QB before Qr, even when parms[1] is already a jr; DATEPART,
      // by contrast, uses a jr argument directly.
      string dString = Bq.W.QB(parms[1], null);
      jr date = Bq.W.Qr(dString, new jr());
      int dInt = -1;
      if (dates.ContainsKey(Bq.W.QB(parms[0], null).ToLower()))
        dInt = (int) dates.u(Bq.W.QB(parms[0], null).ToLower());
      switch (dInt)
      {
        case 0:
          return "" + date.f();
        case 1:
          // Integer division groups the values 1 to 12 in threes: for mr() = 8 it gives (8 - 1) /
          // 3 + 1 = 3.
          return "" + ((date.mr() - 1) / 3 + 1);
        case 2:
          return date.PL("MMMM");
        case 3:
          return "" + date.md();
        case 4:
          return "" + date.mT();
        case 5:
          // CalendarWeekRule.FirstDay with Sunday as the first day puts 1 January in week 1 and
          // starts a new week each Sunday. If 1 January is a Wednesday, 1 to 3 January are week 1
          // and Sunday 4 January begins week 2. This uses a fixed GregorianCalendar, not the
          // current culture's calendar.
          return "" + new GregorianCalendar().GetWeekOfYear(date.mh(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        case 6:
          return date.PL("dddd");
        case 7:
          return "" + date.mv();
        case 8:
          return "" + date.mo();
        case 9:
          return "" + date.mg();
        case 10:
          return "" + date.mQ();
        case 11:
          return date.PL("");
        case 12:
          return date.PL("");
        case 13:
          // Tzoffset is recognised so that it reaches this message; any spelling missing from the
          // table throws the generic error below.
          throw FTP.X("Function", FTP.g("TZoffset is not yet supported."));
        default:
          throw FTP.X("Function", FTP.g("Invalid date-part string."));
      }
    }
  }
}
