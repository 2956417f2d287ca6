/*
 * Implements DATEDIFF, where parms[0] names a date part and parms[1] and parms[2] supply the two
 * dates. A static constructor builds the shared alias table dates, using the same spellings and
 * codes as DATEADD. nB turns the lowercased part name into a code and calls q on the
 * third-argument value, passing the second-argument value and a per-part number.
 */
using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Datediff function.
  /// </summary>
	internal class DateDiffFunction : Bq
  {
    private static xOG dates;

    /// <summary>
    /// Constructs a new DATEDIFF function.
    /// </summary>
    public DateDiffFunction() 
      : base("DATEDIFF", 12, 3, 3)
	{
    }

    static DateDiffFunction()
    {
      DateDiffFunction.dates = new xOG();
      DateDiffFunction.dates.b("year", 0);
      DateDiffFunction.dates.b("yy", 0);
      DateDiffFunction.dates.b("yyyy", 0);
      DateDiffFunction.dates.b("quarter", 1);
      DateDiffFunction.dates.b("qq", 1);
      DateDiffFunction.dates.b("q", 1);
      DateDiffFunction.dates.b("month", 2);
      DateDiffFunction.dates.b("mm", 2);
      DateDiffFunction.dates.b("m", 2);
      DateDiffFunction.dates.b("dayofyear", 3);
      DateDiffFunction.dates.b("dy", 3);
      DateDiffFunction.dates.b("y", 3);
      DateDiffFunction.dates.b("day", 4);
      DateDiffFunction.dates.b("dd", 4);
      DateDiffFunction.dates.b("d", 4);
      DateDiffFunction.dates.b("week", 5);
      DateDiffFunction.dates.b("wk", 5);
      DateDiffFunction.dates.b("ww", 5);
      DateDiffFunction.dates.b("weekday", 6);
      DateDiffFunction.dates.b("dw", 6);
      DateDiffFunction.dates.b("hour", 7);
      DateDiffFunction.dates.b("hh", 7);
      DateDiffFunction.dates.b("minute", 8);
      DateDiffFunction.dates.b("mi", 8);
      DateDiffFunction.dates.b("n", 8);
      DateDiffFunction.dates.b("second", 9);
      DateDiffFunction.dates.b("ss", 9);
      DateDiffFunction.dates.b("s", 9);
      DateDiffFunction.dates.b("millisecond", 10);
      DateDiffFunction.dates.b("ms", 10);
      DateDiffFunction.dates.b("microsecond", 11);
      DateDiffFunction.dates.b("mcs", 11);
      DateDiffFunction.dates.b("nanosecond", 12);
      DateDiffFunction.dates.b("ns", 12);
    }
 
    /// <summary>
    /// Returns the date difference.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Difference</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);

      // When Y holds for either date, null is returned before the date part is validated, so a bad
      // part name goes unreported in that case.
      if (Y(parms[1]) || Y(parms[2]))
        return null;

      jr date1 = Bq.W.Qr(parms[1], new jr(0L));

      jr date2 = Bq.W.Qr(parms[2], new jr(0L));

      if (Y(parms[0]))
        throw FTP.X("Function", FTP.g("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), Cm());

      string dateParam = Bq.W.QB(parms[0], "").ToLower();
      int dInt = -1;
      if (dates.ContainsKey(dateParam))
        dInt = (int) dates.u(dateParam);
      // The number passed to q is not the alias code. Year sends 8, quarter 7, month 6, week 5,
      // hour 1, minute 2, second 3 and millisecond 4, while dayofyear, day and weekday all send 0,
      // so those three spellings give identical results. The receiver is date2 and the argument is
      // date1, so swapping parms[1] and parms[2] swaps the operands of q.
      switch (dInt)
      {
        case 0:
          return date2.q(date1, 8);
        case 1:
          return date2.q(date1, 7);
        case 2:
          return date2.q(date1, 6);
        case 3:
          return date2.q(date1, 0);
        case 4:
          return date2.q(date1, 0);
        case 5:
          return date2.q(date1, 5);
        case 6:
          return date2.q(date1, 0);
        case 7:
          return date2.q(date1, 1);
        case 8:
          return date2.q(date1, 2);
        case 9:
          return date2.q(date1, 3);
        case 10:
          return date2.q(date1, 4);
        // Microsecond and nanosecond have entries in the table, so they reach these specific
        // errors rather than the default invalid-part message.
        case 11:
          throw FTP.X("Function", FTP.g("Microsecond is not yet supported."));
        case 12:
          throw FTP.X("Function", FTP.g("Nanosecond is not yet supported."));
        default:
          throw FTP.X("Function", FTP.g("Invalid date part string [{0}],", dateParam));
      }
    }
  }
}
