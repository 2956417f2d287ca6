/*
 * Holds per-query context: an optional command, a kind, a label and an optional timeout timer.
 * Getters fall back to defaults when there is no command. Kr arms the timer and ha disarms it and
 * reports whether it fired, so the two are used as a pair around running a query.
 */
using System;
namespace fpp230T
{
    internal class eQL : eho
    {
        internal vb l;

        private eQW timer;

        private string label;

        private ehp kind;

        /// <summary>
        /// Static initializers run in textual order, so the shared instance a gets id "qc0". Every
        /// later instance, copies included, takes the next number.
        /// </summary>
        private static int counter = 0x00;

        internal static eQL a = new eQL(null, (ehp)0x00);

        private string serialId = "qc" + counter++;

        internal eQL(vb command, ehp kind)
        {
            this.l = command;
            this.kind = kind;
            return;
        }

        public string hS()
        {
            string result;
            // Without a command the serial id stands in as the identifier.
            result = (this.l == null ? this.serialId : this.l.Ig());
            return result;
        }

        public int hh()
        {
            int result;
            result = (this.l == null ? 0x00 : this.l.IC());
            return result;
        }

        /// <summary>
        /// A timer starts only with a canceller, a command and a positive timeout from IC.
        /// Otherwise this returns false, and ha later reports false.
        /// </summary>
        public bool Kr(FT canceller)
        {
            bool result;
            if (canceller != null && this.l != null && this.l.IC() > 0)
            {
                this.timer = new eQW();
                this.timer.X(this.l, canceller);
                return true;
            }
            result = false;
            return result;
        }

        public bool ha()
        {
            bool result;
            bool expired;
            expired = false;
            if (this.timer != null)
            {
                expired = this.timer.m();
                // The timer is dropped, so a second call returns false.
                this.timer = null;
            }
            result = expired;
            return result;
        }

        public phX hC()
        {
            phX result;
            result = (this.l == null ? null : this.l.IK().s());
            return result;
        }

        /// <summary>
        /// The copy keeps the command and label but not the timer, and it gets a fresh serial id.
        /// </summary>
        public eho Ku(ehp kind)
        {
            eho result;
            eQL copy;
            copy = new eQL(this.l, kind);
            copy.Kn(this.label);
            result = copy;
            return result;
        }

        public eho hK()
        {
            eho result;
            eQL copy;
            copy = new eQL(this.l, (ehp)0x00);
            copy.Kn(this.label);
            result = copy;
            return result;
        }

        public void Kn(string label)
        {
            this.label = label;
            return;
        }

        public string ho()
        {
            string result;
            result = this.label;
            return result;
        }

        public bool hj()
        {
            bool result;
            result = (this.l == null ? true : this.l.IS());
            return result;
        }

        public bool hf()
        {
            // Any exception, including one from a null command, gives false.
            vF settings;
            try
            {
                settings = this.l.Ie();
                return this.l != null && yW.Mn(settings.WD("OptimizedBatchDelete"), false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ehp hz()
        {
            ehp result;
            result = this.kind;
            return result;
        }
    }
}
