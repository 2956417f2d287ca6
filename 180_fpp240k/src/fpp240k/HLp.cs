namespace fpp240k
{
    /// <summary>
    /// Bind Complete (B), The response to a Bind message. Denotes successful Bind.
    /// </summary>
    internal sealed class HLp : HKy
    {
        public override MessageType Qj()
        {
            return BackendMessageType.p;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            return data;
        }
    }
}
