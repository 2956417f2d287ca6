/*
 * Collects seed host and port strings for an address that starts with E. It uses a Tua object
 * configured with "SRV", the DNS server and port, and a name made from srvPrefix and the address.
 * v() must run before R, w and T, which only read the arrays it fills.
 */
using System;
using dgp220H;

namespace dgp220H {
    internal sealed class lNj {
        public static readonly string E =
            "mongodb+srv://";
        private static readonly string srvPrefix =
            "_mongodb._tcp.";

        public static readonly string djo = "DNSServer";

        private string address;
        private string dnsServer;
        private int dnsPort;

        private string[] ports = new string[0];
        private string[] hosts = new string[0];

        public lNj(string address, string dnsServer, int dnsPort) {
            this.address = address;
            this.dnsServer = dnsServer;
            this.dnsPort = dnsPort;
        }

        public void v() {
            // For other addresses both arrays stay empty, so R() returns 0.
            if (!address.StartsWith(E)) {
                return;
            }

            Tua lookup = new Tua();
            lookup.h("SRV");
            lookup.I(dnsServer);
            lookup.f(dnsPort);
            // aKX.T gets the offset just past the prefix: E is 14 characters and the address
            // starts with it, so the offset is 14.
            lookup.w(srvPrefix + aKX.T(
                address,
                address.IndexOf(E) + E.Length));

            int count = lookup.Y();
            hosts = new string[count];
            ports = new string[count];
            // hosts[i] and ports[i] are read from the same row i, after Y(i, 3) and Y(i, 2)
            // respectively, so the two arrays stay index-aligned.
            for (int i = 0; i < count; i++) {
                lookup.Y(i, 3);
                hosts[i] = lookup.m(i);

                lookup.Y(i, 2);
                ports[i] = lookup.m(i);
            }
        }

        public int R() {
            int count = hosts.Length;
            return count;
        }

        public string w(int index) {
            string host = hosts[index];

            return host;
        }

        public string T(int index) {
            string port = ports[index];
            return port;
        }
    }
}
