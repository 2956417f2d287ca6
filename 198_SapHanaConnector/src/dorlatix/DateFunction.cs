using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Date function.
  /// </summary>
	internal class DateFunction : Bq
  {

    /// <summary>
    /// Constructs a new DATE function.
    /// </summary>
    public DateFunction() 
      : base("DATE", 5, 1, 1)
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
      jr date = null;
      if (parms[0] is jr)
        date = (jr) parms[0];
      else
        try
        {
          date = Bq.W.Qr(parms[0], null);
        }
        catch (Exception)
        {
        }
      if (date == null)
        return null;
      else
      {
        date = new jr(date.f(), date.mr(), date.mT());
        date.ni(1);
        return date;
      }
    }
  }
}
