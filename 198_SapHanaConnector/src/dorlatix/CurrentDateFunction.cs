using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the CURRENT_DATE function.
  /// </summary>
	internal class CurrentDateFunction : Bq
  {

    /// <summary>
    /// Constructs a new CURRENT_DATE function.
    /// </summary>
    public CurrentDateFunction() 
      : base("CURRENT_DATE", 5, 0, 0)
	{
    }

    /// <summary>
    /// Returns the current date.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Date</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      jr date = jr.k();
      return new jr(date.f(), date.mr(), date.mT());
    }
  }
}
