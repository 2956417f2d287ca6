/*
 * Runs a table scan across several worker runners. OAn.m keeps one outer runner in the statestore
 * under mti, so repeated calls resume it, and each call advances it at most 2000 steps. The nested
 * uh worker builds one OAP scanner per segment, then interleaves the runners in Drain until every
 * one has finished.
 */
using System;

namespace dds240O {
    internal class OAn {
        private readonly Osm
                    context;
        private readonly uh worker;
        internal static byte[] s;

        public void E(string token) {
            worker.g(token);
        }
        public OAn(Osm context, yk schema, Oky columnMap, Osy tableInfo) { 
            this.context = context;
            worker = new uh(context, schema, columnMap, tableInfo);
        }

        public void m() {
            OOg query = context.m();
            LCk store = (LCk) query.qe("statestore");
            nX connection = (nX) query.qe("connection");
            // The runner is created once per statestore with timeout (default 60) and cached, so
            // later calls go straight to Pump.
            LFV state = (LFV) store.Ky("mti");
            if (state == null) {
                state = new LFV();
                state.B = query.rL(worker, query.eD());
                state.B.Wb(connection.XX("timeout", 60));
                state.B.WS(10000);
                store.Oe("mti", state);
            }

            this.Pump(state.B, query);
        }

        private void Pump(OWR runner, OOg query) {
            int count = 0;
            // Pump caps each call at 2000 steps. Reaching the cap calls tW with a new GUID string.
            while (runner.ee() && count < 2000) {
                count++;
                runner.Wj(query);
                if (count == 2000) {
                    context.v().tW(System.Guid.NewGuid().ToString());
                }
            }
        }

        internal sealed class uh : AU {
            private readonly Osm
                        context;
            private readonly yk schema;
            private readonly Oky columnMap;
            private readonly Osy tableInfo;
            private string nextToken = null;

            public uh(Osm context, yk schema, Oky columnMap, Osy tableInfo) {
                this.context = context;
                this.schema = schema;
                this.columnMap = columnMap;
                this.tableInfo = tableInfo;
            }
            public void g(string token) {
                nextToken = token;
            }
            public String MO() {
                return null;
            }

            /// <summary>
            /// threadCount comes from MaxThreads/ThreadCount. columnTypes records, for each column
            /// where Pu is true, its full path with its DynamoDB data type.
            /// </summary>
            public void Mp(OOg query) {
                int threadCount = OAm.J(this.context.l());
                OWR[] runners = new OWR[threadCount];
                gUk<string, Okm<string>> columnTypes = new gUk<string, Okm<string>>();
                for (int i = 0; i < schema.n(); i++) {
                    if (schema.Pu(i)) {
                        string path = schema.XV(i, "other:fullpath");
                        string type = schema.XV(i, "other:dynamodatatype");
                        Okm<string> types = new Okm<string>();
                        types.Add(type);
                        columnTypes.F(path, types);
                    }
                }

                int position = 0;
                query.eM().WL(true);
                Oke keys = columnMap.C();
                while (keys.GO()) {
                    // Positions follow the iteration order of columnMap, keyed by each mapped name
                    // in lower case, with a null placeholder per column.
                    query.eM().eq().Add(((string) columnMap.l(keys.GX())).ToLower(), position);
                    query.eM().eW().Add(null);
                    position += 1;
                }

                OAP first = new OAP(this.context.l(), columnTypes, columnMap, tableInfo);
                first.n(nextToken);
                first.d(true);
                query.qA(first);
                int skipped = 0;
                for (int segment = 0; segment < threadCount; segment++) {
                    // When the first scanner has no T value, segment 0 gets no runner and is
                    // counted in skipped, so Drain treats it as already finished. Otherwise
                    // segment 0 starts from first.T().
                    if ((segment == 0) && jd.tP(first.T())) {
                        skipped++;
                        continue;
                    }
                    OAP scanner = new OAP(this.context.l(), columnTypes, columnMap, tableInfo);
                    scanner.n(nextToken);
                    scanner.l(query.eM().eq());
                    scanner.v(segment);
                    if ((segment == 0) && !jd.tP(first.T())) {
                        scanner.B(first.T());
                    }
                    runners[segment] = query.rL(scanner, query.eD());
                    runners[segment].Wb(this.context.l().XX("timeout", 60));
                    runners[segment].WS(2000);
                }

                try {
                    this.Drain(query, runners, skipped);
                }
                catch (Exception ex) {
                    throw new kR("500", jd.wi(ex));
                }
            }

            /// <summary>
            /// Round-robin over the runner slots, with index reset to -1 so the increment wraps it
            /// to 0. Each live runner gets up to 500 steps per turn; a finished one is closed with
            /// eV and its slot nulled. The loop ends when finished reaches the slot count, and
            /// immediately when threadCount is 0.
            /// </summary>
            private void Drain(OOg query, OWR[] runners, int finished) {
                for (int index = 0; true;) {
                    if (finished == runners.Length) {
                        break;
                    }
                    int steps = 0;
                    if (runners[index] == null) {
                        if (index == runners.Length - 1) {
                            index = -1;
                        }
                    }
                    else {
                        while (runners[index].Wr(0) && steps < 500) {
                            steps++;
                            runners[index].Wj(query);
                        }
                        if (runners[index].eI()) {
                            runners[index].eV();
                            finished++;
                            runners[index] = null;
                        }
                        if (index == runners.Length - 1) {
                            index = -1;
                        }
                    }
                    index++;
                }
            }
        }
    }
}
