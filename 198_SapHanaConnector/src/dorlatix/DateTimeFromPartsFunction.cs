/*
 * Implements DATETIMEFROMPARTS. Each of the seven integer arguments is read in its own try block,
 * so a failed conversion raises an error naming that part, and all seven values go straight to the
 * seven-argument jr constructor.
 */
using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Datetimefromparts function.
  /// </summary>
	internal class DateTimeFromPartsFunction : Bq
  {

    /// <summary>
    /// Constructs a new DATETIMEFROMPARTS function.
    /// </summary>
    public DateTimeFromPartsFunction() 
      : base("DATETIMEFROMPARTS", 6, 7, 7)
	{
    }

    /// <summary>
    /// Returns the date.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Date</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      int year, month, day, hour, minutes, seconds, milliseconds;
      try
      {
        year = Bq.W.QL(parms[0], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Year is not a valid value."));
      }
      try
      {
        month = Bq.W.QL(parms[1], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Month is not a valid value."));
      }
      try
      {
        day = Bq.W.QL(parms[2], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Day is not a valid value."));
      }
      try
      {
        hour = Bq.W.QL(parms[3], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Hour is not a valid value."));
      }
      try
      {
        minutes = Bq.W.QL(parms[4], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Minutes is not a valid value."));
      }
      try
      {
        seconds = Bq.W.QL(parms[5], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Seconds is not a valid value."));
      }
      try
      {
        milliseconds = Bq.W.QL(parms[6], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Milliseconds are not a valid value."));
      }

      // Milliseconds reach the constructor unchanged. DATETIME2FROMPARTS, by contrast, builds its
      // value from six parts and applies its scaled fraction afterwards through Pr.
      return new jr(year, month, day, hour, minutes, seconds, milliseconds);
    }
  }
}
