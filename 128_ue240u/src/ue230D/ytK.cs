/*
 * Base for batched write operations: it turns the rows of an insert, update or delete statement
 * into batch parts and sends them in groups. D picks the statement and reads the batch size, E
 * prepares paths and column maps, and WriteBatches reads source rows and sends each full batch.
 * Subclasses plug in through Hs, F, dp, kM and kp. Settings for each send are written into the
 * shared dew before request.qo runs, and AX hands the results to P.
 */
using System;
using EvdeFen.ODBC;
using EvdeFen.ODBC.Olingo;
using EvdeFen.ODBC.Client;
using EvdeFen.ODBC.Components.Write.AdoNET;
namespace ue230D {
    internal class ytK : ytJ, xb {
        protected internal Mbt statement;
        protected internal rOb tableInfo;
        private bool useTestFile;
        private string batchTableHref;

        public void GW(ue134D.rvI request) {
            a(request);
            Hs(request);
        }

        public virtual void Hs(ue134D.rvI request) {
        }

        /// <summary>
        /// The request is kept in l because later steps such as SendBatch and AX read it from
        /// there. A Delete statement sends no body, so hasBody is cleared and no Content-Type or
        /// accept headers are added.
        /// </summary>
        protected internal virtual void D(ue134D.rvI request, Mcs operation) {
            l = request;
            ue113d.MLy query = (ue113d.MLy) request.NX("query");
            if (operation == Mcs.Update) {
                statement = query.TK();
            } else if (operation == Mcs.Insert) {
                statement = query.TO();
            } else if (operation == Mcs.Delete) {
                statement = query.Tr();
                hasBody = false;
            }

            // A batchsize of 0 means no limit, so every row goes into one batch.
            batchSize = dfc.Bu("batchsize", 0);
            tableInfo = ytJ.N(dfc, request, dew, statement.eH().I(), statement.P(), true);
        }

        protected internal virtual void E(ue134D.rvI request) {
            useTestFile = !pd.bF(dfc.rG("HTTPTestFile"));
            batchTableHref = pd.AM(dew.sL("batch_tablehref"), tableInfo.ck("other:TableHref"));
            string path = tableInfo.w();
            E(path, request, columnTypes, columnMappings, formatter);
            WriteBatches(dfc.de());
        }

        private void WriteBatches(uf connection) {
            uI reader = null;
            uy columns = null;
            try {
                // The reader runs over the statement's row source, and the column set is built
                // from whichever statement type is present.
                reader = connection.t(new ue132d.MLb(cb.Uo(statement)));
                if (statement is ue113d.MHL) {
                    columns = new uy(reader, ((ue113d.MHL) statement).O().eW(), ((ue113d.MHL) statement).O().eW(), statement.eH(), dfc);
                } else if (statement is ue194D.MNr) {
                    columns = new uy(reader, ((ue194D.MNr) statement).b().eW(), statement.eW(), statement.eH(), dfc);
                } else {
                    columns = new uy(reader, ((ue132d.MLq) statement).m().eW(), statement.eW(), statement.eH(), dfc);
                }
            } catch (Exception ex) {
                throw new sq(yIf.l(ex));
            }

            bool more = true;
            rOb info = ytJ.N(dfc, l, dew, statement.eH().I(), statement.P(), true);
            string name = g(info);
            ydt batch = NewBatch();
            int index = 0;
            // The inner loop advances the reader before the row is checked against the limit.
            // Example with batchSize 2 and three rows: rows 1 and 2 become parts 0 and 1. Reading
            // row 3 then sends that batch, resets index to 0, and adds row 3 as part 0. The failed
            // read after row 3 sends the second batch.
            while (reader.GY()) {
                while (more) {
                    F(index, name, batch, reader, columns, "");
                    more = ++index < batchSize || batchSize == 0;
                    if (!reader.GY()) {
                        SendBatch(l, connection, batch);
                        batch = null;
                        break;
                    }

                    if (!more) {
                        SendBatch(l, connection, batch);
                        batch = NewBatch();
                        more = true;
                        index = 0;
                    }
                }
            }

            // Any column value containing "#temp" after its first character is passed to MWg.I on
            // a connection; a failure there is wrapped in sq.
            for (int i = 0; i < columns.a.Length; i++) {
                string text = reader.Gi(columns.J[i]);
                if (text != null && text.ToLower().IndexOf("#temp") > 0) {
                    try {
                        MWg.I(dfc.de(), text);
                    } catch (Exception ex2) {
                        throw new sq(ex2);
                    }
                }
            }
        }

        protected internal virtual string kM() {
            string name = "";
            return name;
        }

        protected internal virtual void AX(uf connection, yOK[] results) {
            P(l, connection, columnMappings, results, dey, null);
        }

        protected internal virtual void F(int index, string contentType, ydt batch, uI reader, uy columns, string requestUrl) {
            string rowPath = aa(reader);
            string body = "";
            if (hasBody) {
                body = dp(contentType, reader, columns);
            }

            // The Host header is the batch's E() value plus this row's path.
            Mtq<ydI> headers = j(index, contentType, batch.E() + rowPath);
            if (dfa) {
                // The etag column is looked up only on the first part of a batch; once found, its
                // index persists in etagIndex for later rows. An empty etag becomes "*", which
                // matches any version.
                if (index == 0 && reader.Gd("etag") > -1) {
                    etagIndex = reader.Gd("etag");
                }

                string etag = "";
                if (etagIndex > -1) {
                    etag = reader.Gi(etagIndex);
                }

                etag = aH(etag);
                headers.Add(new ydI("If-Match", (!pd.bF(etag)) ? etag : "*"));
            }

            batch.U(index, body, requestUrl, headers);
        }

        protected internal virtual Mtq<ydI> j(int index, string contentType, string host) {
            Mtq<ydI> headers = new Mtq<ydI>();
            headers.Add(new ydI("Host", host));
            headers.Add(new ydI("Accept-Encoding", "gzip, deflate"));
            if (hasBody) {
                headers.Add(new ydI("Content-Type", contentType));
            }

            // Content-ID is 1-based within the batch, so part 0 is sent with Content-ID 1.
            headers.Add(new ydI("Content-ID", pd.WV(index + 1)));
            // When dfj is set, every part carries the stored session cookie and CSRF token.
            if (dfj) {
                headers.Add(new ydI("Cookie", dfc.rG("_sapcookie")));
                headers.Add(new ydI("X-CSRF-Token", dfc.rG("")));
            }

            if (hasBody) {
                if (contentType.Equals("application/atom+xml")) {
                    headers.Add(new ydI("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
                } else {
                    headers.Add(new ydI("accept", "application/json"));
                }
            }

            return headers;
        }

        protected internal virtual string dp(string contentType, uI reader, uy columns) {
            return y(contentType, reader, columns, false, true);
        }

        protected internal virtual string E(string contentType, uI reader, uy columns, bool resolveForeignKeys) {
            return y(contentType, reader, columns, resolveForeignKeys, true);
        }

        protected internal virtual string y(string contentType, uI reader, uy columns, bool resolveForeignKeys, bool wrap) {
            string operation = "";
            if (statement is MLq) {
                operation = "update";
            } else if (statement is ue194D.MNr) {
                operation = "insert";
            }

            string text = o(reader, contentType, Q(), formatter, columnTypes, columnMappings, columns, "", "", operation, resolveForeignKeys, wrap);
            // The XML declaration is prepended only to non-empty XML bodies.
            if (!pd.bF(text) && contentType.Contains("xml")) {
                text = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + text;
            }

            return text;
        }

        private void SendBatch(ue134D.rvI request, uf connection, ydt batch) {
            dew.Aq("batchid", batch.g());
            dew.Aq("postdata", batch.ToString());
            // When B is false, continueonerror is forced to "true"; otherwise the ContinueOnError
            // connection setting is used.
            dew.Aq("continueonerror", (!B) ? "true" : dfc.rG("ContinueOnError"));
            b(dew);
            dew.Aq("parentType", "Singleton");
            // kp runs after the common settings are written, so subclasses can add or override
            // entries in dew before the request is sent.
            kp();
            yOK[] results = request.qo(new yKg(), dew);
            AX(connection, results);
        }

        private ydt NewBatch() {
            // Each new batch copies the test-file flag, table href, method from kM and B, so they
            // apply to every batch including those started mid-stream.
            ydt batch = new ydt(useTestFile);
            batch.U(batchTableHref);
            batch.Q(kM());
            batch.C(B);
            return batch;
        }

        protected internal virtual void kp() {
        }

        public string io() {
            string result = null;
            return result;
        }

        protected internal bool useBatch = false;
        /// <summary>
        /// Stays true unless D sets up a Delete, which sends parts without a body.
        /// </summary>
        protected internal bool hasBody = true;
        protected internal int batchSize = 0;
        protected internal rtH<string, ybt> columnTypes = new rtH<string, ybt>();
        protected internal rtH<string, string> columnMappings = new rtH<string, string>();
        protected internal ydL formatter = new ydL();
        /// <summary>
        /// -1 means no etag column has been found; F replaces it with the column's index on the
        /// first part of a batch that has one.
        /// </summary>
        private int etagIndex = -1;
    }
}
