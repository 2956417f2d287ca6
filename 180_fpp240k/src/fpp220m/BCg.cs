/*
 * Supplies the SHA-256 hash, the HMAC-SHA-256 keyed MAC and the mechanism name that the BCv SCRAM
 * exchange needs. lm hashes one input, and Ki keys the MAC with its first argument.
 */
namespace fpp220m
{
    internal sealed class BCg : BCv
	{
        protected internal override byte[] lm(byte[] data)
        {
            byte[] array = id.Gb("SHA256", data);
            return array;
        }
        protected internal override byte[] Ki(byte[] key, byte[] data)
        {
            byte[] array = id.s("HMACSHA256", key, data);
            return array;
        }
        public override string di()
        {
            string result = "SCRAM-SHA-256";
            return result;
        }
        protected internal BCg(string encoding) : base(encoding)
		{
		}
	}
}
