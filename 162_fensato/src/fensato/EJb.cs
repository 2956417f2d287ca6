/*
 * Obsolete subclass that adds nothing to EJS and only forwards its constructors.
 */
using System;
using System.Data.Common;

namespace fensato
{
    [Obsolete]
    internal class EJb : EJS
    {
        [Obsolete]
        public EJb()
        {
        }

        [Obsolete]
        public EJb(VUy a) : base(a)
        {
        }
    }
}
