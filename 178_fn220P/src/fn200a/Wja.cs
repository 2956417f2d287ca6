/*
 * Abstract base node that keeps the condition given at construction, after handing it to tt, and
 * returns it from br. Wl builds a jQF descriptor at position a that uses @is() for both of its
 * name slots.
 */
#pragma warning disable 1591

using fn200a;
using System;

namespace fn200a
{
    /// <summary>Superclass for logical expressions.</summary>
    internal abstract class Wja : WnO, Wjh
    {
        private jSQ condition;
        public Wja(String a, Wnd c, jSQ e) : base(a, c)
        {
            tt(e);
            condition = e;
        }
        
        /// <inheritdoc/>
        public abstract jvL bO();

        /// <inheritdoc/>
        override protected jXC Wl(Int32 a, Int32 b)
        {
            String name = @is();
            // A null name from @is() becomes an empty string, so jQF never gets null in those two
            // slots.
            if (name == null)
                name = "";
            jXC d =
                new jQF(a, "", "", name, name, id(), ib(), 3, 0, 1, 0, 0, false, false, false, true, true, false,
                        false, null, null, null);
            return d;
        }
        
        /// <inheritdoc/>
        public jSQ br()
        {
            jSQ a = condition;
            return a;
        }
    }
}
