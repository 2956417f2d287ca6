/*
 * Sends an already-built request through the client. It returns the ResponseStream the connection
 * holds for that request's message number, which is read from offset 8 of the request, the same
 * offset MessageHeader uses.
 */
namespace SapHanaConnector {
    internal class ReplyDispatcher {
        private readonly SecureClient client;
        private readonly HanaConnection2 connection;
        public ReplyDispatcher(SecureClient client, HanaConnection2 connection) {
            this.client = client;
            this.connection = connection;
        }
        public IValueStream Dispatch(byte[] buffer, int offset, int count) {
            int messageNumber = ReadHelpers.ReadInt32At(buffer, offset + 8);
            ResponseStream stream = connection.GetValueType(messageNumber);
            client.SendData(buffer, offset, count);
            return stream;
        }
        public void Release(byte[] buffer) {
            client.SendBytes(buffer);
        }
    }
}
