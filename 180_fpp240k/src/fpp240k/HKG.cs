/*
 * Parses a backend key data payload. PQ reads two integers and keeps them for later reads, T for
 * the process id and q for the secret key.
 */
namespace fpp240k
{
    /// <summary>
    /// BackendKeyData (B): process id and secret key of the backend.
    /// </summary>
    internal sealed class HKG : HKy
    {
        private int processId;
        private int secretKey;

        public override MessageType Qj()
        {
            return BackendMessageType.E;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {

            // The second integer is read at offset 4, so the payload must hold at least eight
            // bytes.
            processId = NAD.J(data, 0);
            secretKey = NAD.J(data, 4);

            return data;
        }

        public int T()
        {
            return processId;
        }

        public int q()
        {
            return secretKey;
        }
    }
}
