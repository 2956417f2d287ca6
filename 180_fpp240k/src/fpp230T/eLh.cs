/*
 * Abstract base for an authentication mechanism. G returns the eLQ implementation when eeF.N
 * accepts the mechanism name and throws otherwise. Callers set the security context with k before
 * calling Kp, which reads it through L.
 */
using System;
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion
namespace fpp230T
{
    internal abstract class eLh
    {
        private Xoi securityContext;

        public static eLh G(string mechanism)
        {
            if (eeF.N(mechanism, mechanism))
            {
                return new eLQ();
            }
            throw new System.Exception("Not supported GSS authentication");
        }

        public void k(Xoi context)
        {
            this.securityContext = context;
        }

        public Xoi L()
        {
            return this.securityContext;
        }

        public abstract byte[] Kp(byte[] p0);

        protected eLh()
        {
        }
    }
}
