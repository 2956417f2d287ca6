using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Charindex function.
  /// </summary>
  internal class CharIndexFunction: Bq
  {
    static mFr comparator = new mFr();

    /// <summary>
    /// Constructs a new CHARINDEX function.
    /// </summary>
    public CharIndexFunction() 
      : base("CHARINDEX", 11, 2, 3)
	{
    }

    /// <summary>
    /// Returns the character position.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Char position</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (Y(parms[0]) || Y(parms[1]))
        return null;
      string n1;
      if (parms.Length == 2)
        n1 = comparator.QZ(Bq.W.QB(parms[1], null), new string[] { Bq.W.QB(parms[0], null) });
      else
        n1 = comparator.QZ(Bq.W.QB(parms[1], null), new string[] { Bq.W.QB(parms[0], null), Bq.W.QB(parms[2], null) });
      return Bq.W.QL(n1, -1);
    }
  }
}
