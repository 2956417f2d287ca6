/*
 * Passes most calls straight to l unchanged. gu also runs the inherited gu first. Rg is the only
 * method with its own logic: it first hands any nonzero gig to I, gip and l, clears it, then
 * passes the target on.
 */
using MelmeTro;
using System.Windows.Forms;

namespace dwo200f
{
    internal sealed class jix : jiU, jiB
    {
        public void RB(bool value)
        {
            l.RB(value);
        }
        public void RH(bool value)
        {
            l.RH(value);
        }
        public override void gu()
        {
            // The inherited gu runs before l.gu.
            base.gu();
            l.gu();
        }
        public void Rg(jiH target)
        {
            // A gig of zero means nothing is pending. A nonzero value goes to I.Y, gip.J and l.Rw,
            // then l.Zn runs. Resetting gig to 0 keeps a later Rg call from passing it on again.
            bool isEmpty = gig == 0L;
            if (!isEmpty)
            {
                I.Y(gig);
                gip.J(gig);
                l.Rw(gig);
                l.Zn();
                gig = 0L;
            }
            // l.Rg runs whether or not gig was pending.
            l.Rg(target);
        }
        public void oe(byte[] buffer, int offset, int count)
        {
            l.oe(buffer, offset, count);
        }
        public void go(int value)
        {
            l.go(value);
        }
        public void RI(int value)
        {
            l.RI(value);
        }
        public void Za()
        {
            l.Za();
        }
        public void ZK()
        {
            l.ZK();
        }
        public void RS(string text)
        {
            l.RS(text);
        }
        public void Rw(long value)
        {
            l.Rw(value);
        }
    }
}
