/*
 * Builds one registry entry for a connection key. It holds the provider's settings, the provider
 * itself, its OE() value, and a member list whose first member always comes from the provider
 * settings. L then either rewrites and extends that list from an lNj seed lookup when the first
 * host begins with lNj.E, or appends members from the ReplicaSet value; the two sources are never
 * combined. lNe reads the member list when picking a host and stores the active lmK in p.
 */
using dgp220H;
using System;

namespace dgp220H {
    /*
     * Describes a single connection to a MongoDB Server instance or a replica
     * set or a sharded cluster and all settings associated with it.
     */
    internal sealed class lNl {
        public readonly string A;

        /*
         * Contains like below:
         *    IP; port; db; 
         */
        public readonly lNO w;

        /// <summary>
        /// Active connection for this entry, set and cleared by lNe.
        /// </summary>
        public lmK p;

        public readonly Xma<lNa> l =
            new Xma<lNa>();

        public FD x;

        private ba provider;

        private lNl(string key, ba provider) {
            this.A = key;
            this.w = lNO.Y(provider);

            this.x = provider.OE();

            this.provider = provider;
        }

        internal static lNl L(string key, ba provider) {
            lNl result = new lNl(key, provider);

            lNa first = new lNa();
            first.e = lNO.Y(provider);
            result.l.Add(first);

            string replicaSet = provider.si("ReplicaSet");
            string address = first.e.h;
            do {
                if (!address.StartsWith(lNj.E)) {
                    break;
                }

                // When yh.bD holds for the DNSServer value, the entry cannot be built. Otherwise
                // first.e.S is passed to lNj as its port argument.
                string dnsServer = provider.si(lNj.djo);
                if (yh.bD(dnsServer)) {
                    throw new System.Exception(lNg.I("The DNSServer connection " +
                        "property must be specified when connecting to a " +
                        "MongoDB DNS Seed List.", address));
                }

                lNj seeds = new lNj(address, dnsServer, first.e.S);
                FD logger = provider.OE();
                if (null != logger) {
                    logger.qF(2, "[Connection: " + key + "]",
                        lNg.I("Starting to get DNS seeds from {0}.", address));
                }

                seeds.v();

                if (null != logger) {
                    logger.qF(2, "[Connection: " + key + "]",
                        lNg.I("Getting {0} DNS seeds.", seeds.R()));
                }

                // Zero seeds is an error rather than an empty member list.
                if (0 == seeds.R()) {
                    throw new System.Exception(lNg.I("It fails to get DNS " +
                        "seed list, please check the address '{0}'.", address));
                }

                for (int i = 0; i < seeds.R(); i++) {
                    if (null != logger) {
                        logger.qF(2, "[Connection: " + key + "]",
                            lNg.I("DNS Seed: host={0}, port={1}.",
                            seeds.w(i), seeds.T(i)));
                    }

                    // Seed 0 overwrites the first member's host and port instead of adding one, so
                    // three seeds give three members. int.Parse throws on any port string that is
                    // not a plain integer.
                    if (0 == i) { //To get the first as the master(port).
                        first.e.h = seeds.w(0);
                        first.e.f = int.Parse(seeds.T(0));
                    }
                    else {
                        lNO memberSettings = lNO.Y(provider);
                        memberSettings.h = seeds.w(i);
                        memberSettings.f = int.Parse(seeds.T(i));

                        lNa member = new lNa();
                        member.e = memberSettings;
                        result.l.Add(member);
                    }
                }

                // Returns here, so ReplicaSet is ignored for seed-list addresses.
                return result;
            }
            while (false);

            do {
                if (yh.bD(replicaSet)) {
                    break;
                }

                // Each ReplicaSet piece is appended after the first member, so the first member
                // can appear twice if ReplicaSet also names it. A piece with a second part tries
                // yh.oV on it and keeps 27017 if that throws. A piece with one part gets 27017,
                // and a piece with no parts is skipped.
                string[] hosts = yh.gV(replicaSet, ",");
                foreach (string hostEntry in hosts) {
                    string[] parts = yh.gV(hostEntry, ":");
                    int port = 27017;

                    string host;
                    if (1 < parts.Length) {
                        host = parts[0];
                        try {
                            port = yh.oV(parts[1], 27017);
                        }
                        catch (System.Exception) {
                        }
                    }
                    else if (0 < parts.Length) {
                        host = parts[0];
                    }
                    else {
                        continue;
                    }

                    lNO memberSettings = lNO.Y(provider);
                    memberSettings.h = host;
                    memberSettings.f = port;

                    lNa member = new lNa();
                    member.e = memberSettings;
                    result.l.Add(member);
                }
            }
            while (false);

            return result;
        }

        public ba U() {
            return this.provider;
        }
    }
}
