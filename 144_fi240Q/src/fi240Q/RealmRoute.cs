/*
 * Pairs a realm E with the KDC host M and port u used to reach it.
 */
namespace fi240Q
{
    internal class RealmRoute
    {
        public string E;
        public string M;
        public int u;
        public RealmRoute(string realm, string host, int port)
        {
            this.E = realm;
            this.M = host;
            this.u = port;
        }
    }
}
