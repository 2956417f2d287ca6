using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Cot function.
  /// </summary>
  internal class CotFunction : Bq
  {

    /// <summary>
    /// Constructs a new Cot function.
    /// </summary>
    public CotFunction() 
      : base("COT", 8, 1, 1)
	{
    }

    /// <summary>
    /// Returns the cotangent of the parameter.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Cotangent</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (Y(parms[0]))
        return null;

      double d1 = Bq.W.QG(parms[0], 0.0);
      return e(Math.Cos(d1) / Math.Sin(d1));
    }
  }
}
