namespace fpp240k
{
    /// <summary>
    /// Parse completion response (B). The response to a Parse message. Denotes successful Parse.
    /// </summary>
    internal sealed class HLf : HKy
    {

        public override MessageType Qj()
        {
            return BackendMessageType.W;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            return data;
        }
    }
}
