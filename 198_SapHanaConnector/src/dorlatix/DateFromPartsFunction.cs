using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Datefromparts function.
  /// </summary>
	internal class DateFromPartsFunction : Bq
  {

    /// <summary>
    /// Constructs a new DATEFROMPARTS function.
    /// </summary>
    public DateFromPartsFunction() 
      : base("DATEFROMPARTS", 5, 3, 3)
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
      if (Y(parms[0]) || Y(parms[1]) || Y(parms[2]))
        return null;

      int year = Bq.W.QL(parms[0], 0);
      int month = Bq.W.QL(parms[1], 0);
      int day = Bq.W.QL(parms[2], 0);

      return new jr(year, month, day);
    }
  }
}
