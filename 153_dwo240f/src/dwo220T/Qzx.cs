/*
 * Runs base setup s(c) and then Q(), discarding any exception either throws; Info returns an empty
 * string.
 */
using System;

namespace dwo220T
{
    internal class Qzx : QzP, MelmeTro.RSBOperation
    {
        #region Implementation of MelmeTroOperation

        public void Exec(MelmeTro.RSBContext c)
        {
            try
            {
                s(c);
                this.Q();
            }
            catch (Exception) { }
        }

        public String Info()
        {
           String retVal = "";
            return retVal;
        }

        #endregion
    }
}
