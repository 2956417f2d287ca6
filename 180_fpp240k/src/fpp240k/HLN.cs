/*
 * Backend message of type Y that carries nothing to read; PQ returns the payload unchanged.
 */
namespace fpp240k
{
    internal sealed class HLN : HKy
    {

        public override MessageType Qj()
        {
            return BackendMessageType.Y;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            return data;
        }
    }
}
