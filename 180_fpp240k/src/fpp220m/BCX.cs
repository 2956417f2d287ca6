/*
 * Pairs a query with an optional timeout timer and a name used when there is no query. lN starts a
 * BCJ timer only when a handler, a query and a positive qF() are all present. ht stops the timer
 * and reports whether it had fired. Y is a shared instance with no query.
 */
using System;
namespace fpp220m
{
    internal class BCX : BoT
    {
        private static int instanceCounter = 0;
        internal static BCX Y = new BCX(null);
        internal dr B;
        private BCJ timer = null;
        /// <summary>
        /// Each instance takes the next counter value for its name, such as qc0 or qc1.
        /// </summary>
        private String name = "qc" + instanceCounter++;
        internal BCX(dr query)
        {
            this.B = query;
        }
        public string hd()
        {
            return (this.B == null) ? this.name : this.B.qx();
        }
        public bool lN(gv handler)
        {
            if ((handler != null) && (this.B != null) && (this.B.qF() > 0))
            {
                this.timer = new BCJ();
                this.timer.C(this.B, handler);
                return true;
            }
            return false;
        }
        public bool ht()
        {
            bool expired = false;
            if (this.timer != null)
            {
                expired = this.timer.A();
                this.timer = null;
            }
            return expired;
        }
        public JCe hh()
        {
            return (this.B == null) ? null : this.B.qc().f();
        }
        public BoT ho()
        {
            // The copy shares the query but gets its own name and no running timer.
            return new BCX(this.B);
        }
    }

}
