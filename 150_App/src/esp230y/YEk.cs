/*
 * Passes each call straight through to u, except for two methods. SSp runs the base class version
 * before u's. Sqb first flushes any pending jvj value and then forwards the item.
 */
namespace esp230y
{
    internal sealed class YEk : YEb, YEI
    {
        public void Sqg(bool value)
        {
            this.u.Sqg(value);
        }

        public void Sqx(bool value)
        {
            this.u.Sqx(value);
        }

        public override void SSp()
        {
            base.SSp();
            this.u.SSp();
        }

        public void Sqb(YEc item)
        {
            // A nonzero jvj counts as pending, and zero means there is nothing to flush.
            bool hasPending = this.jvj != 0L;
            if (hasPending)
            {
                this.O.L(this.jvj);
                this.jvq.M(this.jvj);
                this.u.Sqp(this.jvj);
                this.u.X();
                // Resetting jvj to zero means the pending value is handed on only once, so a later
                // Sqb skips the flush.
                this.jvj = 0L;
            }
            // The item is forwarded in every case, after any flush has finished.
            this.u.Sqb(item);
        }

        public void ce(byte[] buffer, int offset, int count)
        {
            this.u.ce(buffer, offset, count);
        }

        public void Smv(int value)
        {
            this.u.Smv(value);
        }

        public void Sqv(int value)
        {
            this.u.Sqv(value);
        }

        public void Sfc()
        {
            this.u.Sfc();
        }

        public void Sfd()
        {
            this.u.Sfd();
        }

        public void SqA(string value)
        {
            this.u.SqA(value);
        }

        public void Sqp(long value)
        {
            this.u.Sqp(value);
        }
    }
}
