/*
 * Immutable pair of a host string i and a port dgq.
 */
namespace fensato
{
    internal sealed class ServerAddress
    {
        public readonly string i;
        public readonly int dgq;

        public ServerAddress(string host, int port)
        {
            this.i = host;
            this.dgq = port;
        }
    }
}
