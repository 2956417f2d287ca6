/*
 * Gives each session an id from a static counter that wraps within a fixed range and keeps that id
 * as eight little-endian bytes. Start, stop and cancel each build a message with codes 8, 9 or 10
 * and send it on channel 4 with the flag set. Start passes the id bytes in the last argument of
 * nuT.R, while stop and cancel pass them in the third.
 */
namespace obritec
{
    internal class RemoteSession
    {
        private long id;
        private byte[] idBytes;
        private ngK connection;

        public RemoteSession(ngK target)
        {
            // The id takes the current counter value before it advances. When the advanced value
            // reaches lastId it resets to firstId, so issued ids run from firstId to lastId minus
            // one, and lastId itself is never issued.
            long current = nextId;
            nextId = current + 1L;
            id = current;
            if (nextId == lastId)
            {
                nextId = firstId;
            }
            // Stores the id little-endian, lowest byte first: an id of 0x0102 gives idBytes[0] =
            // 0x02 and idBytes[1] = 0x01, and the rest are 0.
            idBytes = new byte[8];
            idBytes[7] = (byte)(id >> 56 & 255L);
            idBytes[6] = (byte)(id >> 48 & 255L);
            idBytes[5] = (byte)(id >> 40 & 255L);
            idBytes[4] = (byte)(id >> 32 & 255L);
            idBytes[3] = (byte)(id >> 24 & 255L);
            idBytes[2] = (byte)(id >> 16 & 255L);
            idBytes[1] = (byte)(id >> 8 & 255L);
            idBytes[0] = (byte)(id & 255L);
            connection = target;
        }

        public void SendStart()
        {
            ngm message = new ngm();
            nuT.R(message, 8, null, idBytes);
            nuT.W(message, connection.kS(), 0, 253, 0L);
            Send(connection, 4, message, true);
        }

        public void SendStop()
        {
            ngm message = new ngm();
            nuT.R(message, 9, idBytes, null);
            nuT.W(message, connection.kS(), 0, 253, 0L);
            Send(connection, 4, message, true);
        }

        public void SendCancel()
        {
            ngm message = new ngm();
            nuT.R(message, 10, idBytes, null);
            nuT.W(message, connection.kS(), 0, 253, 0L);
            Send(connection, 4, message, true);
        }

        public long GetId()
        {
            return id;
        }

        /// <summary>
        /// A true flag passes 3 to ch and false passes 0. message.W() runs only after ch returns.
        /// </summary>
        private void Send(ngK target, short channel, ngm message, bool flagged)
        {
            target.ch(channel, message.T(), flagged ? 3 : 0);
            message.W();
        }

        private static long nextId = 231928233984L;
        private static long lastId = 236223201279L;
        private static long firstId = 231928233984L;
    }
}
