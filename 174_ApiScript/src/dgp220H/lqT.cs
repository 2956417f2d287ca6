namespace dgp220H
{
    /// <summary>
    /// Defines the factory to create the upstream reader for the "$cmd" collection.
    /// "eval" is paired with this reader.
    /// </summary>
    internal sealed class lqT : lby
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="lqT"/> class.
        /// </summary>
        /// <param name="connection">The MongoDB connection.</param>
        /// <param name="dbCommand">The MongoDB database command you want to run.</param>
        /// <param name="fetch">The fetch size of the query.</param>
        /// <param name="metadata">The column information.</param>
        public lqT(ba connection, lmK dbCommand, XbD fetch, Xcv metadata)
            : base(connection, dbCommand, fetch, metadata)
        {
        }

        /// <summary>
        /// Reads the result set.
        /// </summary>
        protected internal override vh HO()
        {
            // The row reader must be created and run before the iterator builds its request,
            // because the iterator reads the query and projection from it.
            x = new lvs(E, this.l);
            x.WM(G);

            lqT.Mo resultSetIteratorSimple = new lqT.Mo(U, x, dla);
            lrZ metaMaker = new lve(U, E.Ou());
            metaMaker.o(resultSetIteratorSimple);
            // The column list is derived from the single row the iterator returns, under the fixed
            // table name "EVAL".
            XFN[] jsMetaInfo = metaMaker.Ar(dla, "EVAL");

            // Collect the values of the returned row for each column.
            aFr jsFuncString = Xvh.w();

            // Only the first row is read; the iterator always holds exactly one row, which wraps
            // "retval".
            lrw row = resultSetIteratorSimple.v().Ay(0);
            object[] objectsInRow = new object[jsMetaInfo.Length];
            for (int i = 0; i < jsMetaInfo.Length; i++)
            {
                XFN column = jsMetaInfo[i];
                // Each column path is parsed alone, so its node gets the column index set just
                // below; that index places the value in objectsInRow.
                lqO curInfo = lqO.Y(column.X(), column.X(), ",", this.l.x[0]);
                curInfo.S = i;

                // Values are written into objectsInRow at curInfo.S, so the index set above must
                // match the loop position.
                lqg.f(objectsInRow, row, curInfo, this.l.dke, this.l.X, this.l.dkz);

                string curFunc = yh.wb(column.X());
                // The cast assumes the value for each column is stored as a string.
                jsFuncString.AO(curFunc, (string)objectsInRow[i]);
            }

            // The result holds one row, keyed by the same column names the reader uses later to
            // look values up.
            lhK newDbCmd = new lhK(jsMetaInfo);
            newDbCmd.V.Add(jsFuncString);

            vh unsorted_rs = new lhP(newDbCmd);
            return unsorted_rs;
        }

        /// <summary>
        /// Defines the iterator over the single result row of the command.
        /// </summary>
        internal sealed class Mo : lmh
        {
            /// <summary>
            /// Despite its name, this field holds the connection wrapper used to send requests and
            /// read replies.
            /// </summary>
            private readonly lmK dbName;

            /// <summary>
            /// The connection to DB.
            /// </summary>
            private readonly lhr connection;

            /// <summary>
            /// The database command for the original.
            /// </summary>
            private readonly lrc dbCommand;

            /// <summary>
            /// The collection name to read.
            /// </summary>
            private readonly string table;

            /// <summary>
            /// The cursor over the read rows.
            /// </summary>
            private lNq curRs;

            /// <summary>
            /// The rows.
            /// </summary>
            private Xma<lrw> rows;

            /// <summary>
            /// The cached buffer.
            /// </summary>
            private readonly byte[] cachedBuffer = new byte[4096];

            /// <summary>
            /// The reply is not read here; it is fetched lazily on the first call to v().
            /// </summary>
            public Mo(lmK dbName, lrc dbCommand, string table)
            {
                this.dbName = dbName;
                this.connection = dbName.U();
                this.dbCommand = dbCommand;
                this.table = table;
            }

            public Xma<lrw> v()
            {
                // The rows are cached, so the command is sent at most once per iterator.
                if (rows != null)
                {
                    return rows;
                }
                int requestId = dbName.m();
                lmi w_buffer = lmi.Y(1, dbName);
                // The reply buffer is registered under the request ID before the request is sent,
                // so the reply can be routed to it.
                connection.D(requestId, w_buffer);

                byte[] b_payload = lND.a(requestId, table, lND.E, dbCommand.cy(), dbCommand.cW(), 0, -1, false);
                dbName.S(b_payload);
                // When the protocol level reported by the connection is 3 or more, one more call
                // is made with the same request ID.
                if (dbName.j().dkk >= 3)
                {
                    dbName.g(requestId, table, lND.E, false, 0, -1);
                }
                // The header must be read before the body, because the body starts right after it
                // in the buffer.
                lqF readHeaderReply = lqF.Q(w_buffer, requestId);
                lrj simpleReadHebbProcessor = new lrj((lrl)null);

                lNh.S(w_buffer, simpleReadHebbProcessor, cachedBuffer);
                lNh.w(simpleReadHebbProcessor);
                // The buffer registered for this request is released using the request ID taken
                // from the reply header.
                connection.w(readHeaderReply.w().S());

                lrw first = simpleReadHebbProcessor.B().Ay(0);
                lrw ok = lqg.a(first, lqO.I("ok", "ok"));
                // The "ok" value may be boxed as any numeric type, so it is turned into text and
                // parsed; 0 means the command failed.
                if (double.Parse(ok.dgj + string.Empty) == 0)
                {
                    lrw errMsg = lqg.a(first, lqO.I("errmsg", "errmsg"));
                    throw new jq("EvalSimpleRS", errMsg.dgj + string.Empty);
                }

                lrw retVal = lqg.a(first, lqO.I("retval", "retval"));
                // Type 3 marks an embedded document. A document "retval" is used as the row
                // directly; any other value is wrapped in a new type-3 row.
                if (retVal.E == 3)
                {
                    retVal.h = null;
                }
                else
                {
                    lrw fto = new lrw();
                    fto.E = 3;
                    fto.v(retVal);
                    retVal = fto;
                }

                rows = new Xma<lrw>();
                rows.Add(retVal);

                if (dbName.j().dkk >= 3)
                {
                    // At protocol level 3 or more, the cursor details from the reply header are
                    // passed back to the connection.
                    dbName.qq(readHeaderReply.w().h(), readHeaderReply.w().S(), readHeaderReply.HN(), readHeaderReply.HM());
                }

                return rows;
            }

            public bool HF()
            {
                if (null == curRs)
                {
                    // The cursor is created on the first call, which is also when the command is
                    // actually sent.
                    curRs = new lNq(this.v());
                }
                bool next = curRs.G();
                return next;
            }

            public lrw Hu()
            {
                // This must only be called after HF() has returned true; before that, curRs is
                // still null.
                lrw value = curRs.a();
                return value;
            }
        }
    }
}
