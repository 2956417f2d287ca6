/*
 * Gives each instance an id from a fixed range and sends three kinds of message about it through a
 * connection. The constructor takes the id and caches it as eight little-endian bytes. b, v and a
 * each build an OOg that carries those bytes, stamp it with the connection's hU() value and pass
 * it to Send.
 */
namespace ck150I
{
    internal class Onj
    {
        /// <summary>
        /// Ids are handed out from a shared static counter under a lock, so concurrent
        /// construction gets distinct ids.
        /// </summary>
        private static long nextId = 0x3600000000L;
        private static long maxId = 0x36FFFFFFFFL;
        private static long minId = 0x3600000000L;
        private static readonly object idLock = new object();

        private long id;
        private byte[] idBytes;
        private Ouq connection;

        public Onj(Ouq d)
        {
            lock (idLock)
            {
                this.id = nextId++;
                // The counter goes back to minId as soon as it reaches maxId, so 0x36FFFFFFFF is
                // never handed out and ids repeat once the range is used up.
                if ( nextId == maxId )
                {
                    nextId = minId;
                }
            }
            idBytes = new byte[8];
            // Low byte first: id 0x3600000001 gives the bytes 01 00 00 00 36 00 00 00.
            idBytes[7] = (byte)(id >> 56 & 255);
            idBytes[6] = (byte)(id >> 48 & 255);
            idBytes[5] = (byte)(id >> 40 & 255);
            idBytes[4] = (byte)(id >> 32 & 255);
            idBytes[3] = (byte)(id >> 24 & 255);
            idBytes[2] = (byte)(id >> 16 & 255);
            idBytes[1] = (byte)(id >> 8 & 255);
            idBytes[0] = (byte)(id & 255);
            connection = d;
        }
        public void b()
        {
            OOg message = new OOg();

            // b passes idBytes as the fourth argument with code 8, while v and a pass it as the
            // third argument with codes 9 and 10.
            Ole.b(message, 8, null, idBytes);

            Ole.w(message, connection.hU(), 0, 253, 0);

            Send(connection, 4, message, true);
        }

        public void v()
        {
            OOg message = new OOg();

            Ole.b(message, 9, idBytes, null);

            Ole.w(message, connection.hU(), 0, 253, 0);

            Send(connection, 4, message, true);
        }

        public void a()
        {
            OOg message = new OOg();

            Ole.b(message, 10, idBytes, null);

            Ole.w(message, connection.hU(), 0, 253, 0);

            Send(connection, 4, message, true);
        }

        public long i()
        {
            return id;
        }

        private void Send(Ouq target, short kind, OOg message, bool flag)
        {
            // flag true becomes 3 and false becomes 0. G is called on the message only after its
            // n() result has been handed to Ad.
            target.Ad(kind, message.n(), flag ? 3 : 0);
            message.G();
        }
    }
}
