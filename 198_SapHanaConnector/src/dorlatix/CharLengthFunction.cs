using System;

namespace dorlatix
{
  /// <summary>
  /// Class for the Char_Length function.
  /// </summary>
  internal class CharLengthFunction: Bq
  {

    /// <summary>
    /// Constructs a new CHAR_LENGTH function.
    /// </summary>
    public CharLengthFunction() 
      : base("CHAR_LENGTH", 11, 1, 1)
	{
    }

    /// <summary>
    /// Returns the string length.
    /// </summary>
    /// <param name="s">Scope object.</param>
    /// <param name="parms">Array of function parameters.</param>
    /// <returns>Length</returns>
		public override object nB(Zr s, object[] parms)
		{
      u(parms);
      if (parms[0] is String)
        return ((string) parms[0]).Length;
      FZa lengthf = new FZa();
      return lengthf.nB(s, parms);
    }
  }
}
