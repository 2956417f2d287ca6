namespace fpp240k
{
    /// <summary>
    /// CommandComplete (B): End of query execution that was initiated by query or parse message.
    /// </summary>
    internal sealed class HLL : HKy
    {
        private string message;

        public override MessageType Qj()
        {
            return BackendMessageType.F;
        }

        protected internal override byte[] PQ(byte[] data, HeH d)
        {
            int pos = 0;
            // The command tag is a single zero-terminated string at the start of the message.
            int end = T(data, pos);
            message = A(data, pos, end - pos - 1);
            return data;
        }

        public string p()
        {
            return message;
        }
    }
}
