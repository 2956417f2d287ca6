/*
 * Close-complete backend message. It has no fields, so PQ returns the payload as received.
 */
namespace fpp240k
{
    /// <summary>
    /// Close Complete (B)
    /// </summary>
    internal sealed class HLv : HKy
    {

        public override MessageType Qj()
        {
            return BackendMessageType.V;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            return data;
        }
    }
}
