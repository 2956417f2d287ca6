/*
 * Reads one query's results page by page over a connection. The constructor sends the query,
 * parses the first reply into rows and, while the cursor stays open and the row limit is not yet
 * met, sends a GetMore for the next page at once. Each page is a PageEntry stored in a map under
 * the string form of its request id, and each parsed page records the request id of the GetMore
 * sent after it, so the pages form a chain. Advance walks the rows of the current page and then
 * follows that chain, parsing a waiting reply only when it is reached; parsing it sends the
 * following GetMore. In exec-direct mode pages are kept, so CanSeek can rewind and HasPendingRows
 * can step to the next page; otherwise each page is dropped once read past.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Iterator class for one ResultSet, may request next batch of data.
    /// </summary>
    internal sealed class PagedResultReader : ReaderBase2
    {
        /// <summary>
        /// Cursor id from the most recently parsed reply. It is -1 until the first reply is read,
        /// and 0 means no more pages will be requested.
        /// </summary>
        private long                        mCursrID;

        /// <summary>
        /// Row index within mCurrItem. It starts at -1, so the first Advance moves to row 0.
        /// </summary>
        private int                         mCurrPos;
        private PageEntry                   mCurrItem;

        private readonly MongoConnection2   mCtx;
        private readonly ConnectionSettings mOptions;
        private readonly ConnectionInfo     mRtrvMsgBdyInf;
        private readonly ReplyAssembler     mReplyAsmblr;
        private readonly ResponseBuilderBase
                                            mEvtListener;
        private readonly int                mFirstReqID;
        private readonly bool               mRsIsExecDirectRs;

        /// <summary>
        /// Rows still allowed under the limit, counted down by each parsed reply. It is only
        /// counted down when receivedCount is nonzero; with a zero limit it stays 0 and only a zero
        /// cursor ends paging.
        /// </summary>
        private int                         mRmnInitDct;

        /// <summary>
        /// Chains with exec-direct off, so pages are freed as they are read past and cannot be
        /// revisited.
        /// </summary>
        public PagedResultReader(MongoConnection2 mmryRC, ConnectionInfo rgcMsgBdyInfo, ResponseBuilderBase evtLsnr)
            : this(mmryRC, rgcMsgBdyInfo, evtLsnr, false)   { }

        /// <summary>
        /// Maps the string form of a request id to its page. A page whose reply has not been parsed
        /// yet has Rows set to null.
        /// </summary>
        private TypedHashtable<string, PageEntry>
                            mIndx2FeightItem = new TypedHashtable<string, PageEntry>();

        /// <summary>
        /// Chunk buffer reused by every writetoParser call.
        /// </summary>
        private readonly byte[]             mu8Buff = new byte[4096];

        public PagedResultReader(MongoConnection2 mmryRC, ConnectionInfo rgcMsgBdyInfo, ResponseBuilderBase evtLsnr,
                                bool bIsExecDirectRs)
        {
            this.mCursrID               = (-1);

            this.mCurrPos               = (-1);
            this.mCurrItem              = null;

            this.mCtx                   = mmryRC;
            this.mOptions               = mmryRC.GetSettings();
            this.mEvtListener           = evtLsnr;

            this.mRtrvMsgBdyInf         = rgcMsgBdyInfo;
            this.mReplyAsmblr           = mmryRC.GetContext();
            this.mRsIsExecDirectRs      = bIsExecDirectRs;

            // The limit may be given as a negative number; only its size is used for counting
            // down.
            this.mRmnInitDct            = System.Math.Abs(rgcMsgBdyInfo.receivedCount);
            // The id is reserved before the query is sent, so the first page's key is known later
            // for CanSeek.
            this.mFirstReqID            = this.mCtx.NextRequestId();

            // The query is sent from the constructor, so the first page is already parsed and
            // current once construction returns.
            this.sendRAndRcvRply(rgcMsgBdyInfo.pendingBytes, rgcMsgBdyInfo.bufferedBytes);
        }

        public bool Advance()
        {
            // is current pos. already the last position?
            bool                bToNextBatchRslt;
            // Example: with 3 rows and mCurrPos at 1, the check 2 < 3 passes and the position
            // moves to the last row, index 2; the next call falls through to the page switch.
            if (mCurrPos + 1 < mCurrItem.Rows.GetCount())
            {
                this.mCurrPos++;
                return true; // current batch has more records.
            }

            // current position is already the end position of current batch.
            if (!this.mRsIsExecDirectRs)
            {
                // Only the page being left is freed. In exec-direct mode it stays, so CanSeek can
                // come back to it.
                this.mCurrItem.Rows.ClearAll();
                mIndx2FeightItem.RemoveKey(mCurrItem.PageNumber + ""); // to save memory...
            }

            // Second, whether current batch is the last batch?
            if (mCursrID == 0
                || (mRmnInitDct <= 0 && !(0 == mRtrvMsgBdyInf.receivedCount)))
                return false; // Current batch is the last batch!

            // This end check matches the one used before each GetMore. When it fails, a GetMore
            // was sent for the next page, so the NextPage entry exists.
            PageEntry           crspndItem2Nxt;
            // The next page is looked up under the request id of the GetMore that was sent when
            // the current page was read.
            crspndItem2Nxt      = mIndx2FeightItem.Lookup(this.mCurrItem.NextPage + "");
            if (null == crspndItem2Nxt.Rows)
            {
                // The GetMore reply has not been parsed yet.
                readPage(crspndItem2Nxt);
            }

            // Put reply item (buffer+parser) to current reply item (virtual list)...
            this.mCurrItem      = crspndItem2Nxt;
            // The position resets to -1 and Advance recurses, so the first row of the new page is
            // selected. An empty page is passed over the same way and leads to the next one.
            this.mCurrPos       = (-1);
            bToNextBatchRslt    = Advance();
            return bToNextBatchRslt;
        }

        /// <summary>
        /// Reads a column of the row picked by the last Advance or IsNullAt; the position must not
        /// still be -1.
        /// </summary>
        public object GetValue(int nColIdx)
        {
            object          oReturn;

            oReturn         = this.mCurrItem.Rows.GetMessage(this.mCurrPos)[nColIdx];

            return oReturn;
        }

        /// <summary>
        /// Counts only the rows of the current page, not the whole result.
        /// </summary>
        public int BatchCount()
        {
            int             n;
            n               = mCurrItem.Rows.GetCount();
            return n;
        }

        /// <summary>
        /// Frees the current page first, then every stored page whose rows were parsed. GetMore
        /// entries that were never parsed have null Rows and are skipped.
        /// </summary>
        public void Close()
        {
            if (null != this.mCurrItem)
            {
                this.mCurrItem.Rows.ClearAll();
                this.mCurrItem  = null;
            }

            ItemEnumerator      enuRaw;
            enuRaw              = NameUtil.fA<string, PageEntry>(mIndx2FeightItem);
            while (enuRaw.PR())
            {
                string          sKey;
                PageEntry       crspndItm_Deal;
                sKey            = (string)enuRaw.Pa();
                crspndItm_Deal  = mIndx2FeightItem.Lookup(sKey);

                if (null != crspndItm_Deal.Rows)
                    crspndItm_Deal.Rows.ClearAll();
            }

            mIndx2FeightItem.Clear();
        }

        /// <summary>
        /// Used only in exec-direct mode, where pages are kept. It steps to the next page instead
        /// of reading rows, so callers read that page through Advance from position -1.
        /// </summary>
        public bool HasPendingRows()
        {
            if (!this.mRsIsExecDirectRs)
                return false;

            // A zero cursor means the last parsed reply closed the result, so there is no next
            // page.
            bool                bHasMore            = mCursrID != 0;
            if (bHasMore)
            {
                PageEntry       crspndItem2Nxt;
                crspndItem2Nxt  = mIndx2FeightItem.Lookup(this.mCurrItem.NextPage + "");
                // No GetMore is sent once the limit has been reached, so there is no next page.
                bHasMore        = null != crspndItem2Nxt;
                // This switches to the page after the current one, parsing its reply first if
                // that has not happened yet, and takes over its cursor.
                if (bHasMore)
                {
                    if (null == crspndItem2Nxt.Rows)
                        readPage(crspndItem2Nxt);
                    this.mCurrItem  = crspndItem2Nxt;
                    this.mCursrID   = crspndItem2Nxt.Cursor;
                    this.mCurrPos   = (-1);
                }
            }
            return bHasMore;
        }

        /// <summary>
        /// Sets the position inside the current page directly, so GetValue then reads that row. It
        /// returns true in every case.
        /// </summary>
        public bool IsNullAt(int recordIdx_pre)
        {
            this.mCurrPos       = recordIdx_pre;
            return true;
        }

        /// <summary>
        /// Rewinding needs every page to still be stored, which only holds in exec-direct mode. The
        /// first page is found by the id reserved in the constructor, and its cursor is restored as
        /// well.
        /// </summary>
        public bool CanSeek()
        {
            if (!this.mRsIsExecDirectRs)
                return false;

            PageEntry           crspndFirst;
            crspndFirst         = mIndx2FeightItem.Lookup(this.mFirstReqID + "");
            this.mCurrItem      = crspndFirst;
            this.mCursrID       = crspndFirst.Cursor;
            this.mCurrPos       = (-1);
            return true;
        }

        /// <summary>
        /// Send the query message and wait for the server's OP_REPLY reply, then
        /// create the necessary instances to parse the received bytes stream.
        /// 
        /// The Internal-Result-Set will be created as well.
        /// </summary>
        private void sendRAndRcvRply(byte[] u8QryDoc, byte[] u8FldsDoc)
        {
            // The query reuses the id reserved in the constructor, so the first page can be found
            // under it later.
            int                 requestID           = this.mFirstReqID;

            byte[]              msgBodySend         = MessageFactory.BuildQueryMessage(requestID,
                                                        mRtrvMsgBdyInf.host, mRtrvMsgBdyInf.database,
                                                        u8QryDoc, u8FldsDoc,
                                                        mRtrvMsgBdyInf.sentCount, mRtrvMsgBdyInf.receivedCount,
                                                        mRtrvMsgBdyInf.useSsl);

            BufferedChannel     msgReplyItm         = BufferedChannel.Create(mRtrvMsgBdyInf.version);
            // The reply channel is registered under the request id before the message is sent, so
            // it is in place before any reply can arrive.
            this.mReplyAsmblr.C(requestID, msgReplyItm);
            this.mCtx.Send(msgBodySend);

            ResponseHeader      msgHeadRplyItem     = ResponseHeader.ReadHeader(msgReplyItm, requestID);
            // An error reply is turned into an exception. The finally block still unregisters the
            // channel, because the exception skips the unregister at the end of the method.
            if (msgHeadRplyItem.IsResponse())
            {
                try
                {
                    handleErrMsgFrmSvr(msgReplyItm);
                }
                finally
                {
                    this.mReplyAsmblr.Unregister(msgHeadRplyItem.GetSource().A());
                }
            } else
            {
                // If the limit is zero, each time's return record count is unpredictable...
                if (mRtrvMsgBdyInf.receivedCount != 0)
                    mRmnInitDct     -= msgHeadRplyItem.GetCount();
                // The value from GetRequestId is kept as the cursor id; 0 ends paging.
                this.mCursrID       = msgHeadRplyItem.GetRequestId();
                int                 nextPage            = -1;
                // Example: with limit 250 and page size 100, a first reply of 100 rows leaves 150,
                // so a GetMore for min(150, 100) = 100 is sent. The next reply leaves 50, so 50
                // are asked for; after that the count is 0, the check fails and no GetMore
                // follows.
                if (!(mCursrID == 0 || (mRmnInitDct <= 0 && !(0 == mRtrvMsgBdyInf.receivedCount))))
                {
                    int             retRecCnt_i32;
                    retRecCnt_i32   = mOptions.PageSize;
                    if (mRmnInitDct > 0)
                        retRecCnt_i32   = Math.Min(mRmnInitDct, retRecCnt_i32);

                    // Send a GetMore command...
                    nextPage        = this.sendGetMore(mCursrID, retRecCnt_i32);
                }

                PageEntry       crspndItem;
                crspndItem                          = new PageEntry();
                crspndItem.Packet                   = msgReplyItm;
                crspndItem.Rows                     = new ResponseBuffer();
                crspndItem.PageNumber               = requestID;
                crspndItem.Cursor                   = mCursrID;
                crspndItem.NextPage                 = nextPage;
                // The first page is the only one created with parsed rows; later pages start as
                // entries from sendGetMore and get their rows in readPage.
                this.mIndx2FeightItem.Replace(requestID + "", crspndItem);

                ResponseFeeder  rmmoRply;
                rmmoRply                            = mEvtListener.CreateResponse(crspndItem.Rows);
                this.mCurrItem                      = crspndItem;

                this.writetoParser(msgReplyItm, rmmoRply);
            }

            this.mReplyAsmblr.Unregister(msgHeadRplyItem.GetSource().A());
        }

        /// <summary>
        /// Send an OP_GET_MORE message to server, and ask for more records...
        /// 
        /// The reply is parsed when its batch is needed.
        /// </summary>
        private int sendGetMore(long mnCrspndRslt_i64, int mnRetrvRecCntInBtch_i32)
        {
            // Each GetMore gets a fresh id, which becomes both its map key and the NextPage of the
            // page that sent it.
            int                 reqID               = this.mCtx.NextRequestId();
            byte[]              reqstMsgBody_SD;
            BufferedChannel     msgRaw;
            PageEntry           crspndItem;

            reqstMsgBody_SD     = MessageFactory.BuildGetMoreMessage(reqID,
                                        mRtrvMsgBdyInf.host, mRtrvMsgBdyInf.database,
                                        mnRetrvRecCntInBtch_i32, mnCrspndRslt_i64);

            msgRaw              = BufferedChannel.Create(mRtrvMsgBdyInf.version);
            this.mReplyAsmblr.C(reqID, msgRaw);
            this.mCtx.Send(reqstMsgBody_SD);

            crspndItem                              = new PageEntry();
            crspndItem.Packet                       = msgRaw;
            crspndItem.Rows                         = null;
            crspndItem.PageNumber                   = reqID;
            // Rows stay null and the channel stays registered until readPage parses this reply.
            mIndx2FeightItem.Replace(reqID + "", crspndItem);
            return reqID;
        }

        /// <summary>
        /// Parses a waiting GetMore reply in the same way sendRAndRcvRply handles the first reply.
        /// It subtracts its count, takes the new cursor, sends the next GetMore when allowed, fills
        /// Rows and makes the page current.
        /// </summary>
        private void readPage(PageEntry crspndItem)
        {
            ResponseHeader      msgHeadRplyItem     = ResponseHeader.ReadHeader(crspndItem.Packet, crspndItem.PageNumber);
            if (msgHeadRplyItem.IsResponse())
            {
                try
                {
                    handleErrMsgFrmSvr(crspndItem.Packet);
                }
                finally
                {
                    this.mReplyAsmblr.Unregister(msgHeadRplyItem.GetSource().A());
                }
            } else
            {
                if (mRtrvMsgBdyInf.receivedCount != 0)
                    mRmnInitDct     -= msgHeadRplyItem.GetCount();
                this.mCursrID       = msgHeadRplyItem.GetRequestId();
                if (!(mCursrID == 0 || (mRmnInitDct <= 0 && !(0 == mRtrvMsgBdyInf.receivedCount))))
                {
                    int             retRecCnt_i32;
                    retRecCnt_i32   = mOptions.PageSize;
                    if (mRmnInitDct > 0)
                        retRecCnt_i32   = Math.Min(mRmnInitDct, retRecCnt_i32);

                    // Send a GetMore command...
                    crspndItem.NextPage = this.sendGetMore(mCursrID, retRecCnt_i32);
                }

                crspndItem.Rows                     = new ResponseBuffer();
                crspndItem.Cursor                   = mCursrID;

                ResponseFeeder  rmmoRply;
                rmmoRply                            = mEvtListener.CreateResponse(crspndItem.Rows);
                this.writetoParser(crspndItem.Packet, rmmoRply);
                this.mCurrItem                      = crspndItem;
            }

            this.mReplyAsmblr.Unregister(msgHeadRplyItem.GetSource().A());
        }

        /// <summary>
        /// Always ends by throwing. The reply is parsed into one row holding the fields code, $err
        /// and errmsg, in that order.
        /// </summary>
        private void handleErrMsgFrmSvr(BufferedChannel mixedStmBufr)
        {
            IMessageQueue       rsltQueue           = new ResponseBuffer();
            PathNode[]          errFlds             = PathNode.ParseMany("code, $err, errmsg", "code, $err, errmsg");
            DocumentWriter      docWrtr             = new DocumentWriter(mCtx.GetSettings(), rsltQueue, errFlds);
            this.writetoParser(mixedStmBufr, docWrtr);

            object[]            itmsRead            = rsltQueue.GetMessage(0);
            // The server may send the code as a number or as a string.
            string              errCode             = System.Convert.ToString(itmsRead[0]);
            string              errMsgFrmSvr        = (string)itmsRead[1];
            // When NameUtil.qp holds for the $err value, the text from errmsg is used instead.
            if (NameUtil.qp(errMsgFrmSvr))
                errMsgFrmSvr    = (string)itmsRead[2];
            throw Messages.CreateError("ReplyResultSet", "Error code: [{0}] - \"{1}\".",
                                        new object[] { errCode, errMsgFrmSvr });
        }

        /// <summary>
        /// Copies the channel into the parser in chunks of up to 4096 bytes until Read returns -1.
        /// A read of 0 bytes feeds nothing and loops again.
        /// </summary>
        private void writetoParser(BufferedChannel mixedRawData, ResponseFeeder parser)
        {
            for ( ; ; )
            {
                int             n                   = mixedRawData.Read(this.mu8Buff);
                if (n > 0)
                {
                    try
                    {
                        parser.Feed(this.mu8Buff, 0, n);
                    }
                    catch (System.Exception ex)
                    {
                        // Any parser failure is rethrown as a DataAccessException, so callers see
                        // a single exception type.
                        throw new DataAccessException("feedData2Parser", NameUtil.Ag(ex));
                    }
                }
                if (-1 == n)
                    break;
            }
        }

        /// <summary>
        /// One page of the result: the reply channel, its parsed rows, the request id used as its
        /// key, the cursor after it, and the id of the GetMore sent after it (-1 if none).
        /// </summary>
        private sealed class PageEntry
        {
            public BufferedChannel  Packet;
            public IMessageQueue    Rows;
            public int              PageNumber;
            public long             Cursor;
            public int              NextPage = -1;
        }
    } // PagedResultReader internal sealed class
} // DataProvider namespace
