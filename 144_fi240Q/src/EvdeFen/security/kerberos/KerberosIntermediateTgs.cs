/*
 * Holds one intermediate realm with its KDC host and port, built by KerberosProperties and sent to
 * the client by JDBCKerberosCallback.
 */
namespace evdefen.security.kerberos
{
    /// Kerberos intermediate TGS properties.
    internal class KerberosIntermediateTgs
    {
        public string Realm;
        public string Host;
        public int Port;

        public KerberosIntermediateTgs(string realm, string kdcHost, int port)
        {
            Realm = realm;
            Host = kdcHost;
            Port = port;
        }
    }
}
