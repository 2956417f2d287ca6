/*
 * Represents a server reply made of a single byte, accepted only when that byte is 83; gm returns
 * the data unchanged.
 */
namespace fpp220m
{
    internal sealed class BCd : BCK
	{
        private bool accepted;
        public bool s()
        {
            bool result = accepted;
            return result;
        }
        public override BwF SZ()
        {
            BwF result = Bwg.K;
            return result;
        }
        protected internal override byte[] gm(byte[] data, Bum network)
        {
            byte[] result = data;
            return result;
        }
        public BCd(byte response)
        {
            accepted = (response == 83);
        }
    }
}
