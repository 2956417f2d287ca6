/*
 * Records byte traffic to the Js held in log: Mt takes incoming blocks and MD outgoing ones, each
 * passing a length line to log.P and the bytes to log.o under a tag from pf.Hk or pf.Ht applied to
 * id. Until rb supplies a log, both methods do nothing, and rY sets the id used in the tags.
 */
namespace fpp240k
{
    internal sealed class HNe : HNL
    {
        private Js log = null;

        private string id = null;

        public void Mt(byte[] data, int offset, int length)
        {
            if (log != null)
            {
                log.P(3, pf.Hk.sr(id), "DataIn, Length: " + length);
                log.o(5, pf.Hk.sr(id), data, 0, length);
            }
        }

        public void MD(byte[] data, int offset, int length)
        {
            if (log != null)
            {
                log.P(3, pf.Ht.sr(id), "Send Begin - Length: " + length);
                log.o(5, pf.Ht.sr(id), data, offset, length);
            }
        }

        public void rb(Js log)
        {
            this.log = log;
        }

        public void rY(string id)
        {
            this.id = id;
        }
    }
}
