using System;

namespace dorlatix
{
    /// <summary>
    /// Class for the CONTAINS function.
    /// </summary>
    internal class ContainsFunction : Bq
    {

        /// <summary>
        /// Constructs a new CONTAINS function.
        /// </summary>
        public ContainsFunction()
            : base("CONTAINS", 11, 1, 3)
        {
        }

        /// <summary>
        /// Returns the false/true if parameter 1 contains parameter 2.
        /// </summary>
        /// <param name="s">Scope object.</param>
        /// <param name="parms">Array of function parameters.</param>
        /// <returns>False/true</returns>
        public override object nB(Zr s, object[] parms)
        {
            u(parms);
            if (Y(parms[0]))
                return 0;
            if (parms.Length < 2 || Y(parms[1]))
                throw FTP.X("Function", FTP.g("The parameter is not a valid value."));
            string s1 = Bq.W.QB(parms[0], null);
            string s2 = Bq.W.QB(parms[1], null);
            return s1.IndexOf(s2) >= 0 ? 1 : 0;
        }
    }
}
