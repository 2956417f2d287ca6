/*
 * Implements DATETIME2FROMPARTS by reading eight integer arguments and building a jr from the
 * first six. It then scales the fraction to the requested precision and passes it to Pr, the same
 * call that DATEADD uses for milliseconds.
 */
using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Datetime2fromparts function.
  /// </summary>
	internal class DateTime2FromPartsFunction : Bq
  {

    /// <summary>
    /// Constructs a new DATETIME2FROMPARTS function.
    /// </summary>
    public DateTime2FromPartsFunction() 
      : base("DATETIME2FROMPARTS", 6, 8, 8)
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
      int year, month, day, hour, minutes, seconds, fraction, precision;
      // Each argument is read in its own try block, so a failed conversion raises an error that
      // names the part that failed.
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
        fraction = Bq.W.QL(parms[6], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Fraction is not valid."));
      }
      try
      {
        precision = Bq.W.QL(parms[7], 0);
      }
      catch (Exception)
      {
        throw FTP.X("Function", FTP.g("Precision parameter is not valid."));
      }

      jr date = new jr(year, month, day, hour, minutes, seconds);
      string strFraction = "" + fraction;
      
      // When precision exceeds the digit count, the fraction is padded with trailing zeros:
      // fraction 5 with precision 3 becomes "500", so Pr receives 500.
      if (precision > strFraction.Length)
      {
        int limit = precision - strFraction.Length;
        while (limit > 0)
        {
          strFraction += "0";
          limit--;
        }
      }
      else
      {
        // This branch also covers a precision equal to the digit count, so fraction 123 with
        // precision 3 goes to xOc.T with 3 as its last argument.
        if (precision <= 0)
          strFraction = "";
        else
          strFraction = xOc.T(strFraction, 0, precision);
      }

      // If the fraction text fails to convert, the exception is swallowed and frac stays at 0, so
      // Pr(0) is called.
      long frac = 0;
      try
      {
        frac = Bq.W.QL(strFraction, 0);
      }
      catch (Exception)
      {
      }
      date.Pr(frac);
      return date;
    }
  }
}
