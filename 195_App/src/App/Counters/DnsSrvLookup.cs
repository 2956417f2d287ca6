/*
 * Looks up DNS SRV records for a Couchbase domain, using the _couchbases._tcp prefix when secure
 * is set and _couchbase._tcp otherwise, and returns one colon-joined string per record index.
 * LookupSrv creates a private instance only to pass it to the DnsClient as its listener, so the
 * listener callbacks write to the same optional logger LookupSrv received. The client is disposed
 * whatever the outcome.
 */
using System;

namespace App.Counters {
    internal class DnsSrvLookup : IDnsListener {
        private ILogger logger;

        /// <summary>
        /// Private: instances exist only as the listener that LookupSrv hands to its client.
        /// </summary>
        private DnsSrvLookup(ILogger logger) {
            this.logger = logger;
        }

        public static ItemList<string> LookupSrv(ILogger logger, string domain, bool secure, string dnsServer) {
            ItemList<string> hosts = new ItemList<string>();
            string record = secure ? "_couchbases._tcp." + domain : "_couchbase._tcp." + domain;
            DnsClient client = new DnsClient((IDnsListener) new DnsSrvLookup(logger));
            try {
                client.H("SRV");
                // Only the last colon is considered; if anything in the try block throws, the
                // empty catch leaves dnsServer whole, suffix included, and the lookup still
                // proceeds.
                int colon = dnsServer.LastIndexOf(':');
                if (colon != -1) {
                    string portText = NameMatcher.r(dnsServer, colon + 1);
                    try {
                        int serverPort = KeywordValidator.ty(portText, 0);
                        client.X(serverPort);
                        dnsServer = NameMatcher.hO(dnsServer, 0, colon);
                    } catch (Exception) { }
                }
                client.F(dnsServer);
                client.q(5);
                client.E(record);
                int count = client.L();
                // Each record index adds exactly one entry, joining the value k returns after
                // y(index, 3) with the one it returns after y(index, 2).
                for (int index = 0; index < count; index++) {
                    client.y(index, 3);
                    string target = client.k(index);
                    client.y(index, 2);
                    string targetPort = client.k(index);
                    hosts.Add(target + ":" + targetPort);
                    if (logger != null) {
                        logger.w(3, LogCategory.k, "DNS record: {0}:{1}", new object[] { target, targetPort });
                    }
                }
            } finally {
                // Runs even when the lookup throws, in which case the partly filled list is lost
                // along with the exception.
                client.Dispose();
            }
            return hosts;
        }

        /// <summary>
        /// Errors log at level 1, while log lines and replies log at level 3; every callback checks
        /// for null because LookupSrv accepts a null logger.
        /// </summary>
        public void OnError(int code, string message) {
            if (logger != null) {
                logger.w(1, LogCategory.k, "DNS error: {0}", new object[] { message });
            }
        }

        public void OnLog(int level, string message, string type) {
            if (logger != null) {
                logger.w(3, LogCategory.k, "DNS log: {0}", new object[] { message });
            }
        }

        public void OnReply(int code, string description, int count, string status, bool authoritative) {
            if (logger != null) {
                logger.w(3, LogCategory.k, "DNS reply: {0} {1}", new object[] { description, status });
            }
        }

        public void OnAnswer(string domain, int type, byte[] data, string name, string value, string section, bool[] accept) {
        }

        public void OnAuthority(string domain, int type, string value) {
        }
    }
}
