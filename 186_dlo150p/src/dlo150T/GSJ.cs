/*
 * Holds the Google Talk host and port and a static helper that copies a request's connection
 * inputs onto a yD client. R always sets host H, port b, 0 through uP and the timeout input with
 * 60 as fallback. It forwards domain and recordtofile only when present and applies the firewall
 * settings only when firewall_server is set.
 */
using System;

namespace dlo150T {
    internal class GSJ : SNM {
        /// <summary>
        /// H and b are public static and not read-only, so a change by any caller affects every
        /// later call of R.
        /// </summary>
        public static String H = "talk.google.com";

        public static int b = 5222;

        public GSJ() {
        }

        internal static void R(SaO request, yD client) {
            client.uK(H);
            client.ue(b);
            client.uP(0);
            // SKh.N receives the timeout input and 60, which is the same default that the uQ
            // descriptions declare.
            client.uf(SKh.N(request.ph("timeout"), 60));
            String recordFile;

            if (!SKh.KO(request.ph("domain"))) {
                client.w(request.ph("domain"));
            }

            if (!SKh.KO(request.ph("firewall_server"))) {
                client.B();
                client.a(request.ph("firewall_server"));

                // firewall_type is compared in lower case: none gives 0, tunnel 1, socks4 2,
                // socks5 3; any other value calls no f at all.
                if (request.ph("firewall_type").ToLower().Equals("none")) {
                    client.f(0);
                } else {
                    if (request.ph("firewall_type").ToLower().Equals("tunnel")) {
                        client.f(1);
                    } else {
                        if (request.ph("firewall_type").ToLower().Equals("socks4")) {
                            client.f(2);
                        } else {
                            if (request.ph("firewall_type").ToLower().Equals("socks5")) {
                                client.f(3);
                            }
                        }
                    }
                }

                if (!SKh.KO(request.ph("firewall_port"))) {
                    // The port text goes through GBa.B and the result is cast to int.
                    client.Z((int)GBa.B(request.ph("firewall_port")));
                }

                if (!SKh.KO(request.ph("firewall_user"))) {
                    client.uw(request.ph("firewall_user"));
                }

                if (!SKh.KO(request.ph("firewall_password"))) {
                    client.q(request.ph("firewall_password"));
                }
            }

            // The recordtofile value is placed in double quotes, so out.log becomes the setting
            // RecordToFile="out.log".
            if (!SKh.KO(recordFile = request.ph("recordtofile"))) {
                client.ua("RecordToFile=\"" + recordFile + "\"");
            }
        }
    }
}
