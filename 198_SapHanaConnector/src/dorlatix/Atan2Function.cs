using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Atan2 function.
  /// </summary>
  internal class Atan2Function: Bq
  {
    private Atn2Function atn2;

    /// <summary>
    /// Constructs a new ATAN2 function.
    /// </summary>
    public Atan2Function() 
      : base("ATAN2", 8, 2, 2)
	{
      atn2 = new Atn2Function();
    }

    /// <summary>
    /// Returns the angle, in radians, whose tangent is the quotient of the parameters.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Arc-tangent</returns>
    public override object nB(Zr s, object[] parms)
    {
      return atn2.nB(s, parms);
    }
  }
}
