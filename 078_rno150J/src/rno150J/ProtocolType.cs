namespace rno150J
{
    /// <summary>
    /// Values of ODBCRemotingConfig.PROTOCOL_TYPE other than the MySQL default (1).
    /// </summary>
    internal static class ProtocolType
    {
        public const int THRIFT_BINARY = 2;
    }
}
