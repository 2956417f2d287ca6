/*
 * Subclasses nbH around a given object; ZG returns a fresh Rpb built over this instance.
 */
using System.Data.Common;

namespace garroDex
{
    sealed class nzT : nbH
    {
        /// <summary>
        /// Passes null as the first base argument.
        /// </summary>
        public nzT (object s) : base (null, s)
        {
        }

        protected internal override nlm ZG() {
            nlm s = new Rpb (false, this);
            return s;
        }
    }
}
