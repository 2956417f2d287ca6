/*
 * Passes every call it implements on to the object in F, adding only two steps: LX runs the base
 * LX before F's, and pX first hands any pending nonzero dbf to dbd.b, t.o and F.pG, calls F.P and
 * clears it.
 */
namespace rvp220H
{
    using System;

    internal sealed class SCX : SCS, SCP
    {
        public void pY(bool flush)
        {
            this.F.pY(flush);
        }

        public void pO(bool v)
        {
            this.F.pO(v);
        }

        public override void LX()
        {
            base.LX();
            this.F.LX();
        }

        public void pX(SCl value)
        {
            bool ed = dbf != 0;
            if (ed)
            {
                dbd.b(dbf);
                t.o(dbf);
                this.F.pG(dbf);
                this.F.P();
                // Resetting dbf to 0 makes the pending value go out only once; a later pX skips
                // the block until dbf is set again.
                dbf = 0;
            }
            this.F.pX(value);
        }

        public void w(byte[] buffer, int offset, int length)
        {
            this.F.w( buffer,  offset,  length);
        }

        public void Lc(int b)
        {
            this.F.Lc(b);
        }

        public void pw(int i)
        {
            this.F.pw(i);
        }

        public void pv()
        {
            this.F.pv();
        }

        public void pi()
        {
            this.F.pi();
        }

        public void pM(String db)
        {
            this.F.pM(db);
        }

        public void pG(long ts)
        {
            this.F.pG(ts);
        }
    }
}
