using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the CURRENT_TIMESTAMP function.
  /// </summary>
	internal class CurrentTimestampFunction : Bq
  {

    /// <summary>
    /// Constructs a new CURRENT_TIMESTAMP function.
    /// </summary>
    public CurrentTimestampFunction() 
      : base("CURRENT_TIMESTAMP", 6, 0, 0)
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
      return jr.k();
    }
  }
}
