using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Cos function.
  /// </summary>
  internal class CosFunction: Bq
  {

    /// <summary>
    /// Constructs a new COS function.
    /// </summary>
    public CosFunction() 
      : base("COS", 8, 1, 1)
	{
    }

    /// <summary>
    /// Returns the cosine of the parameter.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Cosine</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (Y(parms[0]))
        return null;

      double d1 = Bq.W.QG(parms[0], 0.0);
      return Math.Cos(d1);
    }
  }
}
