using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Ceiling function.
  /// </summary>
  internal class CeilingFunction: Bq
  {

    /// <summary>
    /// Constructs a new CEILING function.
    /// </summary>
    public CeilingFunction() 
      : base("CEILING", 11, 1, 255)
	{
    }

    /// <summary>
    /// Returns the ceiling of the parameter.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Ceiling</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (Y(parms[0]))
        return null;
      double d1 = Bq.W.QG(parms[0], 0.0);
      return Bq.W.QL(Math.Ceiling(d1), 0);
    }
  }
}
