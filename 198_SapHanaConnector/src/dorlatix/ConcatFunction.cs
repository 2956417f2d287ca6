using System;

namespace dorlatix
{
    /// <summary>
    /// Class for the CONCAT function.
    /// </summary>
    internal class ConcatFunction : Bq
    {

        /// <summary>
        /// Constructs a new CONCAT function.
        /// </summary>
        public ConcatFunction()
            : base("CONCAT", 16, 1, -1)
        {
        }

        /// <summary>
        /// Returns the concatenation of the parameters.
        /// </summary>
        /// <param name="s">Scope object.</param>
        /// <param name="parms">Array of function parameters.</param>
        /// <returns>
        /// Concatenation
        /// </returns>
        public override object nB(Zr s, object[] parms)
        {
            u(parms);
            xOw sb = new xOw();
            for (int n1 = 0; n1 < parms.Length; n1++)
            {
                object obj = parms[n1];
                if (Y(obj))
                    return null;
                sb.tr(Bq.W.QB(obj, ""));
            }
            return sb.ToString();
        }

    }
}
