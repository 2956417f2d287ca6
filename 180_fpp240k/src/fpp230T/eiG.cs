/*
 * Response for a one-byte server packet: success means the byte was 0x53, and the data is passed
 * through unchanged by Du.
 */
namespace fpp230T
{
    internal sealed class eiG : eQz
    {
        public bool V()
        {
            bool result;
            result = this.success;
            return result;
        }

        private bool success;

        public eiG(byte status)
        {
            this.success = status == 0x53;
            return;
        }

        public override ehJ ae()
        {
            ehJ result;
            result = ehz.e;
            return result;
        }

        protected internal override byte[] Du(byte[] data, eAy command)
        {
            byte[] result;
            result = data;
            return result;
        }
    }
}
