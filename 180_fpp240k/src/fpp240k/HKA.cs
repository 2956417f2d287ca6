/*
 * Backend message that records whether the status byte given to its constructor equals 83. PQ
 * leaves the payload untouched, and n reports that flag.
 */
namespace fpp240k
{
    internal sealed class HKA : HKy
    {
        private bool t = false; // is response ok?

        public HKA(byte b)
        {
            // The flag is fixed here once and never changes after construction.
            t = b == 83;
        }

        public override MessageType Qj()
        {
            return BackendMessageType.r;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            return data;
        }

        public bool n()
        {
            return t;
        }
    }
}
