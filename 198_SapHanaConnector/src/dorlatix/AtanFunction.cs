using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Atan function.
  /// </summary>
  internal class AtanFunction: Bq
  {

    /// <summary>
    /// Constructs a new ATAN function.
    /// </summary>
    public AtanFunction() 
      : base("ATAN", 8, 1, 1)
	{
    }

    /// <summary>
    /// Returns the angle, in radians, whose tangent is the parameter.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Arc-tangent</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (Y(parms[0]))
        return null;
      double d1 = Bq.W.QG(parms[0], 0.0);
      return e(Math.Atan(d1));
    }
  }
}
