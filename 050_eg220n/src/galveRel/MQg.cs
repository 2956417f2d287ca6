/*
 * Sends one HTTP request to the calendar service and turns the response into rows. Eu configures
 * the request and a streaming parser, then sends the request. Response bytes arrive through uH,
 * the JhR decoder turns them into text, and Ku feeds that text to the parser, which hands each row
 * to SS. SS enforces the row limit and records where the next page starts. Afterwards, callers
 * read the page token from k and the t flag to decide whether to keep fetching.
 */
using EvdeFen.Raldebex;
using System;

namespace galveRel {
    internal class MQg : JBg, JMC, JRC, Jge, JIA {
        private JhR decoder = null;
        private bool emptyPage = false;
        private string tableName = null;

        public void Eu(RyO context) {
            this.decoder = new JhR("UTF8", (JIA)this);

            string accessToken = context.jW("oauthaccesstoken");
            if (JhI.JF(accessToken)) {
                throw MQR.m("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
            }

            // An empty limit means unlimited (-1) and an empty resultssofar means 0. SS uses both
            // to count rows across pages.
            this.limit = JhI.JF(context.jW("limit")) ? -1 : JhI.JL(context.jW("limit"));
            this.resultsSoFar = JhI.JF(context.jW("resultssofar")) ? 0 : JhI.JL(context.jW("resultssofar"));

            JMP httpRequest = new JMP(context.CD());
            httpRequest.Z("Bearer " + accessToken);
            httpRequest.La("application/json");

            this.tableName = context.jW("tableName");

            // pq(10000) is applied only when verbosity, read with 0 as the fallback, is below 3.
            if (JhI.Jq(context.jW("verbosity"), 0) < 3) {
                httpRequest.pq(10000);
            }

            this.http = new JMJ(httpRequest);
            this.http.B(context.jW("postdata"));
            this.http.c((JRC)this);

            this.parser = new JNM(context);
            this.parser.q((JMC)this);
            this.parser.s(true);
            this.parser.X("|");
            this.parser.g(JNM.R);

            // Must run before sending, because rows are parsed while the response streams in.
            this.ConfigureParser(context);

            try {
                this.http.L(context.jW("requesttype"));
            } catch (JIN jin) {
                this.HandleRequestError(jin);
            } finally {
                this.http.s();
            }

            // A failure caught inside uH is stored rather than thrown, so it surfaces here after
            // the transfer.
            if (this.error != null) {
                throw (JIN)this.error;
            }

            this.parser.V();

            // When no rows were parsed, the row listener is detached. The buffered response is
            // then parsed again under /json only to read nextpagetoken from its first row.
            if (this.parser.w() == 0) {
                this.emptyPage = true;

                this.parser.q((JMC)null);

                if (JhI.r(this.contentType, "application/json", true)) {
                    this.parser.TK(this.responseBuffer.h(), "/json");
                }

                if (this.parser.k().MP() > 0) {
                    RBZ firstRow = this.parser.k().NP(0);
                    this.nextPageToken = firstRow.AR("nextpagetoken");
                }
            } else {
                this.emptyPage = false;
            }
        }

        /// <summary>
        /// Maps status codes to specific errors. A 404 with "Not Found", a 400 with an invalid
        /// resource id, or a 403 on AccessControlRules becomes a not-found gMJ. A 401 with the
        /// OAuth credential message becomes a JxM, and anything else is rethrown. The text checks
        /// see only the buffered part of the body.
        /// </summary>
        private void HandleRequestError(JIN jin) {
            string errorString = this.responseBuffer.h();
            bool isNotFoundError = this.http.q() == 404 && errorString != null && errorString.Contains("Not Found");
            bool isBadRequestError = this.http.q() == 400 && errorString != null && errorString.Contains("Invalid resource id value.");
            bool isAccessDeniedError = this.http.q() == 403 && errorString != null && JhI.JL(this.tableName, "AccessControlRules");
            bool isAuthenticationError = this.http.q() == 401 && errorString != null && errorString.Contains("Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential");

            if (isNotFoundError || isBadRequestError || isAccessDeniedError) {
                throw new gMJ("A row with that key was not found");
            } else if (isAuthenticationError) {
                throw new JxM("401", JhI.ie(jin));
            } else {
                throw jin;
            }
        }

        /// <summary>
        /// Pairs entry i of each XPath list with entry i of its name list. It also maps
        /// /json/nextPageToken to the hidden _nextPageToken_ column, which SS reads.
        /// </summary>
        private void ConfigureParser(RyO context) {
            RZh nextPageXPaths = new RZh();
            RZh aggregates = new RZh();
            RZh commaSeparated = new RZh();

            for (int i = 0; i < context.jD("aggregatexpaths"); i++) {
                aggregates.k(context.fu("aggregatexpaths", i), context.fu("aggregatenames", i));
            }

            for (int i = 0; i < context.jD("commaseparatedxpaths"); i++) {
                commaSeparated.k(context.fu("commaseparatedxpaths", i), context.fu("commaseparatednames", i));
            }

            this.parser.h(commaSeparated);
            this.parser.F(aggregates);
            this.parser.a(true);
            this.parser.L(true);

            gTR<string> repeatXPaths = new gTR<string>();
            for (int i = 0; i < context.jD("repeatElementXPath"); i++) {
                repeatXPaths.Add(context.fu("repeatElementXPath", i));
            }

            nextPageXPaths.k("/json/nextPageToken", "_nextPageToken_");
            this.parser.s(nextPageXPaths, repeatXPaths, true);
        }

        /// <summary>
        /// Called once per parsed row. A row is passed on with Du only while limit is -1 or
        /// rowsRead + resultsSoFar ≤ limit. For example, limit 100 with 60 earlier rows passes 40
        /// rows of this page. On the page's last row, unless the limit is hit exactly, rows@next is
        /// set to count|token; with no limit, 0 earlier rows, 250 rows and token abc, that gives
        /// 250|abc.
        /// </summary>
        public void SS(RyO context) {
            this.rowsRead++;
            RBZ rows = context.CW();

            // rowCount is taken from the parser on the first row and then stays fixed for the
            // page.
            if (this.rowCount == 0) {
                this.rowCount = this.parser.w();
            }

            if (limit >= this.rowsRead + this.resultsSoFar || limit == -1) {
                if (this.rowsRead == this.rowCount && this.limit != this.rowsRead + this.resultsSoFar) {
                    string pageToken = rows.AR("_nextPageToken_");
                    if (!JhI.JF(pageToken)) {
                        context.fK("rows@next", (this.rowsRead + this.resultsSoFar).ToString() + "|" + pageToken);
                    }
                }

                this.emptyPage = false;
                context.Du();
            }
        }

        public string k() {
            return this.nextPageToken;
        }

        public void SG(gTR<RBZ> a) {
        }

        public void Ky(int a, string b) {
        }

        public void ul(string a, int b, string c) {
        }

        public void Ki(int a, string b) {
        }

        public void ib(int a) {
        }

        public void KS(int a, string b) {
        }

        /// <summary>
        /// Header names are compared case-insensitively. The content type goes to the parser and is
        /// also kept for the reparse in Eu.
        /// </summary>
        public void KG(string name, string value) {
            if (name.ToLower().Equals("content-type")) {
                this.parser.c(value);
                this.contentType = value;
            }
        }

        public void uN(int a, string b, string c) {
        }

        public void Kf(string a, bool[] b) {
        }

        public void y(string a, string b, string c, string d, string e, bool f) {
        }

        public void Q(byte[] a, string b, string c, string d, bool[] e) {
        }

        public void iR(string a) {
        }

        public void iE(int a) {
        }

        public void uO(string a, int b, string c) {
        }

        /// <summary>
        /// Only kind 1 chunks are handled. A chunk is appended to the buffer while the buffer holds
        /// under 1024 bytes, so it can end up larger. Every chunk goes to the decoder, and any
        /// exception is stored for Eu.
        /// </summary>
        public void uH(int kind, long offset, int length, byte[] data) {
            if (kind == 1) {
                try {
                    if (this.responseBuffer.L() < 1024) {
                        this.responseBuffer.J(data);
                    }
                    this.decoder.Y(data, 0, data.Length);
                } catch (Exception exc) {
                    this.error = exc;
                }
            }
        }

        /// <summary>
        /// True after a response that parsed no rows. Reset to false once SS passes a row on.
        /// </summary>
        public bool t() {
            return this.emptyPage;
        }

        public void Ku(char[] chars, int start, int count) {
            this.parser.I(new string(chars, start, count));
        }

        public string Ez() {
            return "";
        }

        private JNM parser = null;
        private Exception error = null;
        private int limit = -1;
        private int rowCount = 0;
        private int rowsRead = 0;
        private int resultsSoFar = 0;
        private JxQ responseBuffer = new JxQ();
        private string nextPageToken = "";
        private JMJ http = null;
        private string contentType = "";
    }
}
