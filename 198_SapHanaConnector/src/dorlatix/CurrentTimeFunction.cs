using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the CURRENT_TIME function.
  /// </summary>
	internal class CurrentTimeFunction : Bq
  {

    /// <summary>
    /// Constructs a new CURRENT_TIME function.
    /// </summary>
    public CurrentTimeFunction() 
      : base("CURRENT_TIME", 17, 0, 0)
	{
    }

    /// <summary>
    /// Returns the current time.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Time</returns>
		public override object nB(Zr s, object[] parms)
		{

      u(parms);
      jr date = jr.k();
      var type = s.JC();
      System.Object result = null;
      bool m_bIsBeta = D(type, (FwP)161, false);

      if (m_bIsBeta == false)
      {
        result = YS.c(date.mv(), date.mo(), date.mg(), date.mQ());
      }
      else
      {
        int hour = date.mv() % 24;
        long diff = hour * 10000000L * 3600 +
             date.mo() * 10000000L * 60 +
             date.mg() * 10000000L +
             date.mQ() * 10000L +
             Fdk.bop;
        jr newDate = new jr(diff, false);
        newDate.ni(2);
        result = newDate;
      }
      return result;
    }
  }
}
