using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Char function.
  /// </summary>
  internal class CharFunction: Bq
  {

    /// <summary>
    /// Constructs a new CHAR function.
    /// </summary>
    public CharFunction() 
      : base("CHAR", 16, 1, 1)
	{
    }

    /// <summary>
    /// Returns the character.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Char</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (Y(parms[0]))
        return null;
      int n1 = Bq.W.QL(parms[0], -1);
      if (n1 >= 0 && n1 <= 255)
        return "" + (char) n1;
      else
        return null;
    }
  }
}
