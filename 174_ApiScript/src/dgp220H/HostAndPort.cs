/*
 * Immutable pair of a host in V and a port in T, used for a selected replica member.
 */
namespace dgp220H {
    /*
     * The host and port.
     */
    internal sealed class HostAndPort {
        public readonly string V;
        public readonly int T;

        public HostAndPort(string host, int port) {
            this.V = host;
            this.T = port;
        }
    }
}
