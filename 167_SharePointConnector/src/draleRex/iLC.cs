/*
 * Wraps an iLR target: the constructor copies several of its settings onto this object, K and W
 * pass straight through, and xP, xQ and Lj write separators, JG/JZ output and log lines into the
 * target.
 */
using System;
namespace draleRex
{
    internal sealed class iLC : iKz
    {
        private iLR target;

        public iLC(iLR source, Object owner) : base(null, owner)
        {
            target = source;
            bs(target.JK());
            this.Rw(target.sb());
            X(((iKo)target).m());
            TU(target.Jv());
            // ddt gets a fresh iwV rather than the target's instance, or stays null when the
            // target's ddt is null.
            if (target.ddt == null)
                ddt = null;
            else
                ddt = new iwV();
            TL(target.JX());
            TY(((iKz)target).KN());
            Rp(target.jm());
        }

        public override void K(string text)
        {
            target.K(text);
        }

        public override void W(byte[] data, string first, string second, string third, bool[] flags)
        {
            target.W(data, first, second, third, flags);
        }

        public override void xP(int channel)
        {
            if (!(target == null || !(target.q()))
               )
            {
                string separator = "\r\n==============================================================\r\n";
                byte[] separatorBytes = iER.tt(separator);
                // Channel 0 writes the separator as text through C and channel 1 as bytes through
                // N, each only when its d() or g() count is above zero; any other channel writes
                // nothing.
                if (channel == 0 && target.d() > 0)
                    target.C(separator);
                else if (channel == 1 && target.g() > 0)
                    target.N(separatorBytes, separatorBytes.Length);
            }
        }

        public override void xQ(int channel)
        {
            if (!(target == null || !(target.q()))
               )
            {
                // Any channel other than 0 takes the byte path through N, not only channel 1.
                if (channel == 0)
                {
                    target.C(JG());
                }

                else
                {
                    target.N(JZ(), JZ().Length);
                }
            }
        }

        public override void Lj(int level, string message, string source)
        {
            // level and source are ignored; each message is followed by CRLF.
            target.djt.H(message);
            target.djt.H("\r\n");
        }
    }
}
