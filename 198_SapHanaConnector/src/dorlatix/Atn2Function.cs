using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Atn2 function.
  /// </summary>
  internal class Atn2Function: Bq
  {

    /// <summary>
    /// Constructs a new ATAN2 or ATN2 function.
    /// </summary>
    public Atn2Function() 
      : base("ATN2", 8, 2, 2)
	{
    }

    /// <summary>
    /// Returns the angle, in radians, whose tangent is the quotient of the parameters.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Arc-tangent</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (Y(parms[0]) || Y(parms[1]))
        return null;
      double d1 = Bq.W.QG(parms[0], 0.0);
      double d2 = Bq.W.QG(parms[1], 0.0);
      return e(Math.Atan2(d1, d2));
    }
  }
}
