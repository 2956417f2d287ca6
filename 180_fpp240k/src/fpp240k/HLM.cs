namespace fpp240k
{
    /// <summary>
    /// Portal Suspended (B). An indication that the portal has not been exhausted and
    /// has more rows.
    /// </summary>
    internal sealed class HLM : HKy
    {


        public override MessageType Qj()
        {
            return BackendMessageType.l;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            return data;
        }
    }
}
