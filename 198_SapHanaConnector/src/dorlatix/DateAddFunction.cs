/*
 * Implements DATEADD, where parms[0] names a date part, parms[1] gives an amount and parms[2]
 * gives the date to shift. The static constructor fills the shared alias table dates, which maps
 * each accepted spelling to a part code from 0 to 12, and also sets argumentTypes. nB lowercases
 * the part name, looks up its code and makes one mutating call on a jr object for that code.
 * Because a static constructor runs before the type is first used, both tables are filled before
 * sn or nB can read them.
 */
using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Dateadd function.
  /// </summary>
	internal class DateAddFunction : Bq
  {
    /// <summary>
    /// Holds three entries, one for each parameter position from parms[0] to parms[2]; only the
    /// last entry differs from the others.
    /// </summary>
    private static int[] argumentTypes;
    private static xOG dates;

    /// <summary>
    /// Constructs a new DATEADD function.
    /// </summary>
    public DateAddFunction() 
      : base("DATEADD", 6, 3, 3)
	{
    }

		public override int[] sn()
		{
      return DateAddFunction.argumentTypes;
    }

    /// <summary>
    /// Returns the modified date.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Date</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      
      // When Y holds for the amount or the date, null is returned before parms[0] is examined, so
      // an unknown date part is reported only when both of these checks pass.
      if (Y(parms[1]) || Y(parms[2]))
        return null;
      
      long val = Bq.W.Qt(parms[1], 0L);

      jr date;
      // The mutating calls below act on this newly constructed jr, never on the object passed in
      // parms[2].
      if (parms[2] is jr)
        date = new jr(((jr) parms[2]).A());
      else
        date = Bq.W.Qr(parms[2], new jr());

      if (Y(parms[0]))
        throw FTP.X("Function", FTP.g("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), Cm());

      string dateParam = Bq.W.QB(parms[0], "").ToLower();
      int dInt = -1;
      if (dates.ContainsKey(dateParam))
        dInt = (int) dates.u(dateParam);
      // Several codes share a call. Quarter passes val * 3 to the same PZ call that month uses, so
      // DATEADD('qq', 2, d) equals DATEADD('mm', 6, d). Dayofyear, day and weekday all call
      // PG(val), and week calls PG(val * 7). Second and millisecond receive the long val directly,
      // while the other cases cast it to int.
      switch (dInt)
      {
        case 0:
          date.nU((int) val);
          break;
        case 1:
          date.PZ((int) val * 3);
          break;
        case 2:
          date.PZ((int) val);
          break;
        case 3:
          date.PG((int) val);
          break;
        case 4:
          date.PG((int) val);
          break;
        case 5:
          date.PG((int) val * 7);
          break;
        case 6:
          date.PG((int) val);
          break;
        case 7:
          date.Pm((int) val);
          break;
        case 8:
          date.Py((int) val);
          break;
        case 9:
          date.nP(val);
          break;
        case 10:
          date.Pr(val);
          break;
        case 11:
          throw FTP.X("Function", FTP.g("Microsecond is not yet supported."));
        case 12:
          throw FTP.X("Function", FTP.g("Nanosecond is not yet supported."));
        default:
          throw FTP.X("Function", FTP.g("Invalid date part string [{0}],", dateParam));
      }
      return date;
    }
    /// <summary>
    /// Every key is lowercase and nB lowercases its input, so 'YYYY' and 'yyyy' both resolve to
    /// code 0. A spelling that is not listed, such as 'years', leaves dInt at -1 and throws in the
    /// default case.
    /// </summary>
    static DateAddFunction()
    {
      DateAddFunction.dates = new xOG();
      DateAddFunction.dates.b("year", 0);
      DateAddFunction.dates.b("yy", 0);
      DateAddFunction.dates.b("yyyy", 0);
      DateAddFunction.dates.b("quarter", 1);
      DateAddFunction.dates.b("qq", 1);
      DateAddFunction.dates.b("q", 1);
      DateAddFunction.dates.b("month", 2);
      DateAddFunction.dates.b("mm", 2);
      DateAddFunction.dates.b("m", 2);
      DateAddFunction.dates.b("dayofyear", 3);
      DateAddFunction.dates.b("dy", 3);
      DateAddFunction.dates.b("y", 3);
      DateAddFunction.dates.b("day", 4);
      DateAddFunction.dates.b("dd", 4);
      DateAddFunction.dates.b("d", 4);
      DateAddFunction.dates.b("week", 5);
      DateAddFunction.dates.b("wk", 5);
      DateAddFunction.dates.b("ww", 5);
      DateAddFunction.dates.b("weekday", 6);
      DateAddFunction.dates.b("dw", 6);
      DateAddFunction.dates.b("hour", 7);
      DateAddFunction.dates.b("hh", 7);
      DateAddFunction.dates.b("minute", 8);
      DateAddFunction.dates.b("mi", 8);
      DateAddFunction.dates.b("n", 8);
      DateAddFunction.dates.b("second", 9);
      DateAddFunction.dates.b("ss", 9);
      DateAddFunction.dates.b("s", 9);
      DateAddFunction.dates.b("millisecond", 10);
      DateAddFunction.dates.b("ms", 10);
      DateAddFunction.dates.b("microsecond", 11);
      DateAddFunction.dates.b("mcs", 11);
      DateAddFunction.dates.b("nanosecond", 12);
      DateAddFunction.dates.b("ns", 12);
      argumentTypes = new int[] { -99, -99, 6 };
    }
  }
}
