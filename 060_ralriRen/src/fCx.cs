/*
 * Forwards each socket event callback from the fQE base to a matching method on the BZu sender it
 * was created with, adding no logic of its own.
 */
using System.Net.Sockets;

namespace ralriRen
{
    internal sealed class fCx : fQE
    {
        private BZu sender;

        public fCx(BZu blSender, Socket sock, object info)
            : base(blSender, sock, info)
        {
            // The base receives the same sender; this field keeps it as BZu so the overrides can
            // call its methods.
            sender = blSender;
        }
        public override void uu(Boo newexcp)
        {
            sender.BB(newexcp);
        }
        public override void uO(Boo newexcp)
        {
            sender.Bd(newexcp);
        }
        public override void Qt(byte[] data, bool flage)
        {
            sender.T(data, flage);
        }
        public override void uh(Boo newexcp)
        {
            sender.Bn(newexcp);
        }
        public override void OI()
        {
            sender.PQ();
        }
        public override void QV(int errCode, byte[] data)
        {
            sender.g(errCode, data);
        }
    }
}
