/*
 * Runs a find on one collection and hands back the returned documents one at a time. HF calls w()
 * on its first use, wraps the result in an lNq, and then reports whether another document remains;
 * Hu returns that document. w sends a command through lgm when the server version reaches lbe.M.
 * Otherwise it builds a legacy query with lND.a, skipping the number of documents that the count
 * in a() works out, and reads the reply into an lrj parser.
 */
namespace dgp220H {
    /// <summary>
    /// A handler that runs a query command and iterates the documents returned.
    /// </summary>
    internal sealed class lNh : lmh {
        protected internal readonly lmK G;
        protected internal readonly string D;
        protected internal readonly string W;
        protected internal readonly lNO n;
        protected internal readonly lhr h;
        protected internal readonly Xqe<Xqj> dju;
        private lNq iterator;

        public lNh(lmK protocol, string strDBName, string sCollectionName) : this(protocol, strDBName, sCollectionName, new Xqe<Xqj>()) {
        }

        public lNh(lmK protocol, string strDBName, string sCollectionName, Xqe<Xqj> listExpr) {
            G = protocol;
            D = strDBName;
            dju = listExpr;
            W = sCollectionName;
            n = protocol.j();
            h = protocol.U();
        }

        /// <summary>
        /// 4096-byte buffer reused for every chunk S reads, so a single instance must not read two
        /// replies at the same time.
        /// </summary>
        protected internal readonly byte[] djt = new byte[4096];

        /// <summary>
        /// Check whether has error in document replied.
        /// </summary>
        /// <param name="responseParser"></param>
        protected internal static void w(lrj responseParser) {
            // A reply with no documents passes. Otherwise the first document's code and $err
            // fields, or its "" field when $err is missing, are read, and the method throws if
            // either is non-empty; e.g. code 11000 with $err "dup" gives Error code: [11000] -
            // "dup".
            if (responseParser.B() == null || responseParser.B().bc() == 0) {
                return;
            }

            lrw code = responseParser.B().Ay(0).o("code");
            string sCode = "";
            if (code != null) {
                sCode += code.dgj;
            }

            lrw sCodeInfo = responseParser.B().Ay(0).o("$err");
            string sCodeInfoStr = "";
            if (sCodeInfo != null) {
                sCodeInfoStr += sCodeInfo.dgj;
            } else {
                lrw sCodeInfo2 = responseParser.B().Ay(0).o("");
                if (sCodeInfo2 != null) {
                    sCodeInfoStr += sCodeInfo2.dgj;
                }
            }

            if (!(yh.bD(sCode) && yh.bD(sCodeInfoStr))) {
                throw lNg.X("SampleResultSet", "Error code: [{0}] - \"{1}\".", sCode, sCodeInfoStr);
            }
        }

        /// <summary>
        /// Keeps reading until Wx returns -1. Positive counts are fed to the parser, and 0 just
        /// loops again; a parser failure is wrapped in a jq tagged "feedData2Parser".
        /// </summary>
        protected internal static void S(lmi reader, lrj pRHandler, byte[] buffer) {
            while (true) {
                int byte_cnt = reader.Wx(buffer);
                if (byte_cnt > 0) {
                    try {
                        pRHandler.L(buffer, 0, byte_cnt);
                    } catch (System.Exception t) {
                        throw new jq("feedData2Parser", yh.FM(t));
                    }
                }

                if (-1 == byte_cnt) {
                    break;
                }
            }
        }

        protected internal Xma<lrw> w() {
            // The skip count is taken before the message id, so the count request doesn't get the
            // id used below.
            int numberToSkip = a(this.G, n, D, W);
            int messageID = G.m();
            Xgb evalProtocolHeader = new Xgb((qa)null);
            evalProtocolHeader.gs(dju);
            evalProtocolHeader.gN(new XgD(W));
            if (n.q.v(lbe.M) >= 0) {
                lgm command = new lgm(G, D, W);
                return command.HA();
            } else {
                lvl @out = new lvl(null, n, new aKj());
                @out.WM(evalProtocolHeader);
                // numberToReturn is the negated dki, and dkd is passed as the timeout flag.
                byte[] ba = lND.a(messageID, D, W, @out.cy(), @out.cW(), numberToSkip, -n.dki, n.dkd);
                lmi reader = lmi.Y(1, G);
                // The reader is registered under messageID before G.S sends the bytes.
                h.D(messageID, reader);
                G.S(ba);
                // The extra G.g call here and the G.qq call below run only when dkk is at least 3.
                if (G.j().dkk >= 3) {
                    G.g(messageID, D, W, n.dkd, numberToSkip, -n.dki);
                }

                lqF pullMessage = lqF.Q(reader, messageID);
                lrj pRHandler = new lrj((lrl)null);
                S(reader, pRHandler, djt);
                w(pRHandler);
                h.w(pullMessage.w().S());
                if (G.j().dkk >= 3) {
                    G.qq(pullMessage.w().h(), pullMessage.w().S(), pullMessage.HN(), pullMessage.HM());
                }

                return pRHandler.B();
            }
        }

        /// <summary>
        /// Returns 0 without contacting the server when B.j() is false. Otherwise it runs a count
        /// on "dbName.$cmd" and returns how far the count exceeds dki, so that only the last dki
        /// documents are read. For example, a count of 120 with dki 100 gives 20, and 80 gives 0.
        /// </summary>
        protected internal static int a(lmK proto, lNO mongoDBConnProps, string strDBName, string query) {
            int nReturn;
            if (!mongoDBConnProps.B.j()) {
                return 0;
            }

            nReturn = 0;
            lhw ewMarker = new lhw(strDBName, lND.E, mongoDBConnProps.dkd);
            ewMarker.L = -1;
            ewMarker.b = 0;
            ewMarker.e = lND.n(query);
            // Field order sets the positions Wb reads: 0 ok, 1 code, 2 errmsg, with n looked up by
            // name.
            lqO fields = lqO.I("ok, code, errmsg,n", "ok, code, errmsg,n");
            lhv handler = new lhm(mongoDBConnProps, fields);
            lhj reply = new lhj(proto, ewMarker, handler);
            reply.cH();
            int code = 0;
            if (IsOk(reply, 0)) {
                code = (int)reply.Wb(fields.h("n"));
            } else {
                // A failed count is reported through proto.Al, not thrown, and code stays 0, so
                // the skip becomes 0.
                proto.Al(lNg.I("Error code: [{0}] - \"{1}\".", reply.Wb(1), reply.Wb(2)), 0);
            }

            reply.ct();
            if (code > mongoDBConnProps.dki) {
                nReturn = code - mongoDBConnProps.dki;
            }

            return nReturn;
        }

        /// <summary>
        /// Accepts ok only as a double or int equal to 1; e.g. 1.0 is true, while a null, a string
        /// or another numeric type gives false.
        /// </summary>
        private static bool IsOk(lhj reply, int pos) {
            if (reply.Wb(pos) == null) {
                return false;
            }

            object posValue = reply.Wb(pos);
            if (posValue is double) {
                return (double)posValue == 1;
            } else {
                if (posValue is int) {
                    return (int)posValue == 1;
                }
            }

            return false;
        }

        /// <summary>
        /// The first call runs the whole request, and later calls only move the check forward.
        /// </summary>
        public bool HF() {
            if (null == iterator) {
                iterator = new lNq(this.w());
            }

            return iterator.G();
        }

        /// <summary>
        /// HF must have been called first, because iterator is null until then.
        /// </summary>
        public lrw Hu() {
            return iterator.a();
        }
    }
}
