/*
 * Exposes a KCO connection through the KWi session type, forwarding the properties, the session
 * marker and the reusable flag to it. BY returns the wrapped connection itself.
 */
namespace ruo240C
{
    internal class KCU : KWi
    {
        private KCO connection;
        internal KCU(KCO b)
        {
            connection = b;
        }
        public override KxE BK()
        {
            return connection.BM();
        }
        public override long Bw()
        {
            return connection.k();
        }
        public override void ue(long b)
        {
            connection.H(b);
        }
        public override bool Bl()
        {
            return connection.Bi();
        }
        public override void uo(bool b)
        {
            connection.uu(b);
        }
        internal override KCO BY()
        {
            return connection;
        }
    }
}
