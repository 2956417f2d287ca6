/*
 * SCRAM-SHA-256 variant: Ke hashes with SHA-256 and DD computes HMAC-SHA-256, both through Qh,
 * with the key passed before the data.
 */
namespace fpp230T
{
    internal sealed class eQb : eQJ
    {
        protected internal eQb(string encodingName) : base(encodingName)
        {
            return;
        }

        protected internal override byte[] Ke(byte[] data)
        {
            byte[] result;
            result = Qh.Mv("SHA256", data);
            return result;
        }

        protected internal override byte[] DD(byte[] key, byte[] data)
        {
            byte[] result;
            result = Qh.MM("HMACSHA256", key, data);
            return result;
        }

        public override string op()
        {
            string result;
            result = "SCRAM-SHA-256";
            return result;
        }
    }
}
