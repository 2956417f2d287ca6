/*
 * Reads query results page by page, builds batched insert and delete commands as BSON, and renders
 * BSON values as JSON text. Each of the three result sets (uSo, uSJ, uSP) sends a request through
 * the parent uha connection, fills a row buffer through a uSz sink obtained from a urM, and lets
 * the caller walk rows with AX and read columns with Ar. When a page runs out, uSo and uSJ hand a
 * uSd cursor token to a watcher, while uSP fetches the following pages itself. uSc and uhY append
 * one array element per nb call to a shared uuh writer and send the finished command in nl. uhB
 * turns parser callbacks into one JSON string per document, uhN and uhT serialize uYz trees to
 * JSON text and to BSON, and all of them switch on the BsonTypeCode constants.
 */
namespace dgp200P {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Codes 1 to 19, 127 and 255 match the BSON element type bytes. Every switch below compares
    /// type values from the parser and from uYz.cwl against these constants.
    /// </summary>
    internal static class BsonTypeCode {
        public const int Double = 1;
        public const int String = 2;
        public const int Document = 3;
        public const int Array = 4;
        public const int Binary = 5;
        public const int Undefined = 6;
        public const int ObjectId = 7;
        public const int Boolean = 8;
        public const int DateTime = 9;
        public const int Null = 10;
        public const int RegularExpression = 11;
        public const int DbPointer = 12;
        public const int JavaScript = 13;
        public const int Symbol = 14;
        public const int JavaScriptWithScope = 15;
        public const int Int32 = 16;
        public const int Timestamp = 17;
        public const int Int64 = 18;
        public const int Decimal128 = 19;
        public const int MaxKey = 127;
        public const int MinKey = 255;
        /// <summary>
        /// Text does not fit in one byte. Masking it with 0xFF, as uhN and uhT do, gives 255, which
        /// is the same value as MinKey.
        /// </summary>
        public const int Text = 65535;
    }

    /// <summary>
    /// Result set that sends the first query itself, or resumes from a uSd cursor token, and then
    /// serves rows from one page at a time. It never fetches the next page inside AX. When a page
    /// is used up and the cursor can continue, it passes a token to the Gl watcher so that a new
    /// uSo can be built from it.
    /// </summary>
    internal sealed class uSo :
            uSK, uSG {

        /// <summary>
        /// Holds -1 until the first reply arrives and then the value of cmdQueue.k(). A value of 0
        /// stops AX and ResumeCursor from continuing.
        /// </summary>
        private long m_i64ID;
        /// <summary>
        /// Position of the current row within the current page. -1 means AX has not yet returned
        /// true for this page.
        /// </summary>
        private int m_nSubIndex;
        private uSv m_resInfo;
        private readonly uha m_parentConn;
        private readonly uNQ m_prefConn;
        private readonly urJ m_thrAPI;
        private readonly urM m_msAn;
        private readonly urv m_resDesc;
        /// <summary>
        /// Rows still wanted. The limit comes from pdRes.U for a new query, or from the token's
        /// batch size when resuming, and each reply's q() count is subtracted from it.
        /// </summary>
        private int m_iRows;
        /// <summary>
        /// Receives the continuation token when a page ends. It must be set through t before AX
        /// reaches the end of a page that can continue, or AX throws hT.
        /// </summary>
        private Gl m_fwNextPageWatcher;

        public uSo (uha aVar,
            urv _eVar, urM ptVar)
            : this (aVar, _eVar, ptVar, null) {
        }

		/// <summary>
		/// With md null the constructor sends a fresh query. Otherwise it takes the cursor id and
		/// batch size from md and fetches the next batch at once, so the first page is ready before
		/// the constructor returns.
		/// </summary>
		public uSo(uha msConn,
			urv pdRes, urM msAn, uSd md)
			: base (msConn.G()) {
			m_nSubIndex = -1;
			m_resInfo = null;

			m_parentConn = msConn;
			this.m_resDesc = pdRes;

			m_prefConn = msConn.G();
			m_msAn = msAn;

			m_thrAPI = msConn.W();

			uSd lVar;
			// The branch decides whether rows come from a new query or from a saved cursor. Both
			// paths leave m_resInfo holding a filled page.
			if (md == null) {
				m_i64ID = -1;
				m_iRows = pdRes.U;

				this.SendQuery (pdRes.W, pdRes.e);
			} else {
				lVar = md;

				m_i64ID = lVar.m_i64ID;
				m_iRows = lVar.m_i32BatchSize;

				this.ResumeCursor ();
			}
        }

		/// <summary>
		/// Asks for more rows only when the cursor id is nonzero and the row budget is not
		/// negative. The batch size is the smaller of the remaining rows and czo. For example, 50
		/// remaining rows with czo 101 sends 50; a remaining count of 0 sends czo.
		/// </summary>
		private void ResumeCursor() {
			int i32BufSize;

			if ((m_i64ID != 0) && (m_iRows >= 0)) {
				i32BufSize = m_prefConn.czo;
				if (m_iRows > 0) {
					i32BufSize = System.Math.Min(m_iRows, i32BufSize);
				}

				this.SendGetMore (m_parentConn.f (), m_i64ID, i32BufSize);
				// SendGetMore leaves m_resInfo.m_r null. ReceivePage must run right after it to
				// create and fill the row buffer before AX or Ar are used.
				this.ReceivePage (m_resInfo);
			}
		}

        public void t(Gl gl) {
            m_fwNextPageWatcher = gl;
        }

		/// <summary>
		/// Returns true while rows remain in the current page. At the end of the page it releases
		/// the buffer, may hand off a continuation token, resets the position and returns false. A
		/// caller therefore never sees rows from the next page through this instance.
		/// </summary>
		public bool AX () {
			if (m_nSubIndex + 1 < m_resInfo.m_r.Eh ()) {
				// return value sub page
				m_nSubIndex ++;
				return true;
			} else {
				// Releases the page rows before deciding about continuation. Later Ar calls on
				// this page are therefore not valid.
				m_resInfo.m_r.Eb();

				// need to execute in server
				if ((m_i64ID != 0) && ((m_iRows > 0) || (m_resDesc.U == 0)) ) {
					// This line is reached only when the cursor id is nonzero and either rows
					// remain or the request had no limit (U == 0). An exhausted limited query
					// returns false without a token.
					if (null == m_fwNextPageWatcher) {
						throw new hT (
								"BsonPageResultSet",
								"NextPageWatcher is not specified.");
					}
					// The token carries the cursor id, the remaining row count and the request id
					// of this page. For example, id 123, 60 rows and request 7 give "123:60:7".
					uSd cursor = new uSd (m_i64ID, m_iRows,
						m_resInfo.m_i32Conn);

				    try {
				        m_fwNextPageWatcher.Jg (
				            new lXr(cursor.ToString ()));
				    }
				    catch(Exception e) {
				        // Any exception thrown by the watcher is rethrown as hT, tagged with
				        // "BsonPageResultSet".
				        throw new hT (
                            "BsonPageResultSet",
                            NJ.xM (e));
				    }
				}

				// Resetting to -1 makes a further AX on the released page go straight back to the
				// end-of-page path.
				m_nSubIndex = -1;
				return false;
			}
		}

		/// <summary>
		/// Reads column index of the current row. It is valid only after AX returned true, because
		/// at position -1 AY receives -1.
		/// </summary>
		public object Ar (int index) {
			object ret;

			ret = m_resInfo.m_r.AY (m_nSubIndex)[index];

			return ret;
		}

		/// <summary>
		/// Counts the rows in the current page only, not in the whole result.
		/// </summary>
		public int Az () {
			int ret;

			ret = m_resInfo.m_r.Eh ();

			return ret;
		}

		/// <summary>
		/// A second call does nothing, because m_resInfo is already null. Calling AX, Ar or Az
		/// after it fails on the null reference.
		/// </summary>
		public void EI () {
			if (m_resInfo != null) {
				m_resInfo.m_r.Eb();

				m_resInfo = null;
			}
		}

        public bool En () {
            var ret = false;

            return ret;
        }

        public bool Ac (int ord) {
            var ret = false;

            return ret;
        }

        public bool EF () {
            var ret = false;

            return ret;
        }

		/// <summary>
		/// Sends the initial query and reads its first reply. The sequence is: build the request
		/// bytes, register a receive queue under the new request id with m_thrAPI.cU, send the
		/// bytes, then read and parse the reply into a new uSv page.
		/// </summary>
		private void SendQuery(byte[] id, byte[] lastIdent)
        {
			int requestId = m_parentConn.f ();

			byte[] buf = uNN.R (requestId, m_resDesc.m, m_resDesc.k,
				id, lastIdent, m_resDesc.o, m_resDesc.U,
				m_resDesc.l, m_resDesc.n);
			urE cmdQueue;

			uhr recvQueue = uhr.s (m_resDesc.h, m_parentConn);
			// The queue is registered under requestId before L sends the bytes. The same id is
			// used again when the reply is read through urE.a.
			m_thrAPI.cU (requestId, recvQueue);
			m_parentConn.L (buf);

			// When czp is 3 or more, the request details are passed to Y. The reply details go to
			// nA at the end of the method under the same condition.
			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.Y (requestId, m_resDesc.m,
					m_resDesc.k, m_resDesc.l,
					m_resDesc.o, m_resDesc.U);
			}

			cmdQueue = urE.a (recvQueue, requestId);
			this.G (recvQueue, cmdQueue);
			// Only limited queries count down. For example, U = 100 and a first reply with q() =
			// 40 leave m_iRows at 60; with U = 0 the counter is left unchanged.
			if (this.m_resDesc.U != 0) {
				m_iRows -= cmdQueue.q ();
			}

			// set subsequent
			uSv subResInfo = new uSv ();
			// The cursor id from the reply decides whether AX may continue later. A value of 0
			// ends the result.
			m_i64ID = cmdQueue.k ();

			subResInfo.uuidConn = recvQueue;
			subResInfo.m_r = new uhE ();
			subResInfo.m_i32Conn = requestId;
			subResInfo.m_i64ID = m_i64ID;

			// The urM supplies a uSz sink bound to the new row buffer. this.a then feeds the reply
			// through that sink, filling subResInfo.m_r.
			uSz prepOp = m_msAn.En (subResInfo.m_r);

			m_resInfo = subResInfo;
			this.a (recvQueue, prepOp, cmdQueue);

			// The value of cmdQueue.M().e() is passed to m_thrAPI.j after the page has been
			// parsed.
			m_thrAPI.j (cmdQueue.M ().e ());

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.nA (cmdQueue.M ().y (),
					cmdQueue.M ().e (), cmdQueue.k (), cmdQueue.q ());
			}
		}

		/// <summary>
		/// Sends a continuation request for cursor id with a batch of iRows. It only prepares
		/// m_resInfo for the reply; the reply is read later by ReceivePage.
		/// </summary>
		private void SendGetMore(
			int requestId, long id, int iRows)
		{
			byte[] buf = uNN.a (requestId, m_resDesc.m,
				m_resDesc.k, iRows, id);
			uhr recvQueue = uhr.s (m_resDesc.h, m_parentConn);
			m_thrAPI.cU (requestId, recvQueue);
			m_parentConn.L (buf);

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.X (requestId, m_resDesc.m,
					m_resDesc.k, id, iRows);
			}

			uSv subResInfo = new uSv ();
			subResInfo.uuidConn = recvQueue;
			// The page stays empty here. ReceivePage creates the row buffer once the reply is
			// read.
			subResInfo.m_r = null;
			subResInfo.m_i32Conn = requestId;
			m_resInfo = subResInfo;
		}

		/// <summary>
		/// Reads the reply that SendGetMore registered, using the queue and request id stored in
		/// respInfo. It records the new cursor id and parses the rows into a fresh buffer. Unlike
		/// SendQuery, it reports to nA before parsing.
		/// </summary>
		private void ReceivePage(uSv respInfo) {
			urE cmdQueue = urE.a (respInfo.uuidConn, respInfo.m_i32Conn);
			uSz prepOp;

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.nA (cmdQueue.M ().y (),
					cmdQueue.M ().e (), cmdQueue.k (), cmdQueue.q ());
			}

			// A budget of 0 is left at 0 rather than counted down, so a resumed cursor with batch
			// size 0 stays unlimited.
			if (m_iRows != 0) {
				m_iRows -= cmdQueue.q ();
			}

			m_i64ID = cmdQueue.k ();
			respInfo.m_r = new uhE ();
			respInfo.m_i64ID = m_i64ID;

			prepOp = m_msAn.En (respInfo.m_r);
			this.a (respInfo.uuidConn, prepOp, cmdQueue);

			m_thrAPI.j (cmdQueue.M ().e ());
		}
    }

	/// <summary>
	/// Per-page state: the receive queue, the parsed rows, the request id that produced them and
	/// the cursor id reported with them.
	/// </summary>
	internal sealed class uSv
    {
        public uhr uuidConn;
		public uhu m_r;
		public int m_i32Conn;
        public long m_i64ID;
    }

	/// <summary>
	/// Continuation token passed to the watcher. Its fields are fixed at construction; only
	/// cursorMode can change later, through o.
	/// </summary>
	internal sealed class uSd
    {
		public bool cursorMode;
		public readonly long m_i64ID;
		public readonly int m_i32BatchSize;
		public readonly int m_i32Conn;

		public uSd(long i64ID, int i32BatchSize, int i32Conn) {
            cursorMode = false;
			m_i64ID = i64ID;
			m_i32BatchSize = i32BatchSize;
			m_i32Conn = i32Conn;
		}

		public void o(bool a) {
            cursorMode = a;
		}

		/// <summary>
		/// Joins the fields with colons. For example, id 123, batch 0 and request 7 give "123:0:7",
		/// or "123:0:7:CursorMode" once o(true) has been called.
		/// </summary>
		public override string ToString()
        {
			string ret;

			if(cursorMode) {
				ret = m_i64ID + ":" + m_i32BatchSize + ":" +
                    m_i32Conn + ":" + CursorMode;
			} else {
				ret = m_i64ID + ":" + m_i32BatchSize + ":" + m_i32Conn;
			}

			return ret;
        }
        /// <summary>
        /// This static field is initialized before any instance exists, so ToString can always read
        /// it.
        /// </summary>
        private static readonly string CursorMode = "CursorMode";
   }

	/// <summary>
	/// Result set that runs one query and takes its continuation id from a column of the first row
	/// instead of from the reply header. When a page ends, it passes a cursor-mode token to the
	/// watcher rather than fetching more itself.
	/// </summary>
	internal sealed class uSJ :
            uSK, uSG {
        private int m_nSubIndex;
        private uSv m_ptrSubResInfo;
        private readonly uha m_parentConn;
        private readonly urv m_resDesc;
        private readonly urJ m_thrAPI;
        private readonly urM m_msAn;
        /// <summary>
        /// Column index within the first row that holds the continuation id.
        /// </summary>
        private readonly int m_i32IdField;
        private Gl m_nxWatcher;

        public uSJ (
            uha aVar,
            urv _eVar, urM ptVar, int i32Idx)
            : base(aVar.G ()) {
			m_i32IdField = i32Idx;
			m_nSubIndex = -1;
			m_ptrSubResInfo = null;

			m_parentConn = aVar;

			m_msAn = ptVar;

			m_resDesc = _eVar;

			m_thrAPI = aVar.W ();

            SendQuery (_eVar);
        }

        /// <summary>
        /// Sends the query built by uNN.l, parses the reply into a new page, and then reads the
        /// continuation id from that page.
        /// </summary>
        private void SendQuery(urv desc)
        {
			int requestId = m_parentConn.f ();

			byte[] buf = uNN.l (requestId, m_resDesc.m,
                uNN.O, desc.W, desc.e, desc.o, desc.U, desc.l);
			uhr recvQueue = uhr.s (desc.h, m_parentConn);
			m_thrAPI.cU (requestId, recvQueue);
			m_parentConn.L (buf);

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.Y (requestId, m_resDesc.m,
					m_resDesc.k, desc.l, desc.o, desc.U);
			}

			urE cmdQueue = urE.a (recvQueue, requestId);
			this.G (recvQueue, cmdQueue);

			this.m_ptrSubResInfo = new uSv ();

			this.m_ptrSubResInfo.m_r = new uhE ();
			this.m_ptrSubResInfo.m_i32Conn = requestId;

			uSz prepOp = m_msAn.En (this.m_ptrSubResInfo.m_r);

			this.a (recvQueue, prepOp, cmdQueue);

			// The unboxing cast requires the value in that column to be a boxed long; any other
			// type throws InvalidCastException. An empty page sets the id to 0, so AX ends without
			// a token.
			if (this.m_ptrSubResInfo.m_r.Eh () > 0) {
				this.m_ptrSubResInfo.m_i64ID = (long)
					this.m_ptrSubResInfo.m_r.AY (0)[this.m_i32IdField];
			} else {
				this.m_ptrSubResInfo.m_i64ID = 0;
			}

			m_thrAPI.j (cmdQueue.M ().e ());

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.nA (cmdQueue.M ().y (),
					cmdQueue.M ().e (), this.m_ptrSubResInfo.m_i64ID,
					this.m_ptrSubResInfo.m_r.Eh ());
			}
		}

		/// <summary>
		/// Same row walk as uSo.AX. Here continuation depends only on a nonzero id, because this
		/// class keeps no row budget.
		/// </summary>
		public bool AX () {
			if (m_nSubIndex + 1 < m_ptrSubResInfo.m_r.Eh ()) {
				// return value sub page
				m_nSubIndex ++;
				return true;
			} else {
				m_ptrSubResInfo.m_r.Eb();

				// need to execute in server
				if (m_ptrSubResInfo.m_i64ID != 0) {
					if (null == m_nxWatcher) {
						throw new hT (
								"CursorPageResultSet",
								"NextPageWatcher is not specified.");
					}
					// The batch size is always 0 and cursorMode is set. For example, id 55 with
					// request 9 gives the token "55:0:9:CursorMode".
					uSd ms = new uSd (
						m_ptrSubResInfo.m_i64ID, 0, m_ptrSubResInfo.m_i32Conn);

					ms.o (true);

					try {
						this.m_nxWatcher.Jg(new lXr(
							ms.ToString ()));
					} catch(Exception e) {
						throw new hT (
							"CursorPageResultSet",
							NJ.xM (e));
					}
				}

                m_nSubIndex = -1;
				return false;
			}
		}

		public object Ar (int index) {
			object ret;

			ret = m_ptrSubResInfo.m_r.AY (m_nSubIndex)[index];

			return ret;
		}

		public int Az () {
			int ret;

			ret = m_ptrSubResInfo.m_r.Eh ();

			return ret;
		}

		public void EI () {
			if (m_ptrSubResInfo != null) {
				m_ptrSubResInfo.m_r.Eb();

				m_ptrSubResInfo = null;
            }
		}

		public bool En () {
			var ret = false;

			return ret;
		}

		public bool Ac (int ord) {
			var ret = false;

			return ret;
		}

        public bool EF ()
        {
            var ret = false;

            return ret;
        }

        public void v(Gl gl) {
            this.m_nxWatcher = gl;
        }
    }

	/// <summary>
	/// Result set that follows continuations itself. AX calls FetchMore whenever a page is used up
	/// and the id taken from the first row is nonzero, so the caller sees one uninterrupted
	/// sequence of rows.
	/// </summary>
	internal sealed class uSP :
            uSK, uSG {
        private long m_i64ID;
        private int m_nSubIndex;
        private uhu m_prim;
        private readonly uha m_parentConn;
        private readonly urv m_resDesc;
        private readonly urJ m_thrAPI;
        /// <summary>
        /// The first page is parsed with m_firstAn and every later page with m_nextAn.
        /// </summary>
        private readonly urM m_firstAn;
        private readonly urM m_nextAn;
        private readonly int m_i32IdField;
        /// <summary>
        /// Value passed to uNN.R on each FetchMore call. The shorter constructor fills it from
        /// _eVar.k.
        /// </summary>
        private readonly string m_Adi;

        public uSP (
			uha aVar,
			urv _eVar, urM firstAn, urM nextAn, int i32Idx)
			: this(aVar, _eVar, _eVar.k, firstAn, nextAn, i32Idx) {
		}

        public uSP(
			uha aVar,
            urv _eVar, string ai, urM firstAn, urM nextAn,
            int i32Idx) : base(aVar.G ()) {
			m_Adi = ai;
			m_i32IdField = i32Idx;
			m_i64ID = -1;
			m_nSubIndex = -1;
			m_prim = null;

			m_parentConn = aVar;

			m_firstAn = firstAn;
			m_nextAn = nextAn;
			m_resDesc = _eVar;

			m_thrAPI = aVar.W ();

			SendQuery (_eVar);
        }

		/// <summary>
		/// Same request and reply sequence as uSJ.SendQuery, with the id taken from column
		/// m_i32IdField of the first row and 0 when the page is empty.
		/// </summary>
		private void SendQuery(urv desc)
        {
			int requestId = m_parentConn.f ();

			byte[] buf = uNN.l (requestId, m_resDesc.m,
                uNN.O, desc.W, desc.e, desc.o, desc.U, desc.l);
			uhr recvQueue = uhr.s (desc.h, m_parentConn);
			m_thrAPI.cU (requestId, recvQueue);
			m_parentConn.L (buf);

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.Y (requestId, m_resDesc.m,
					m_resDesc.k, desc.l, desc.o, desc.U);
			}

			urE cmdQueue = urE.a (recvQueue, requestId);
			this.G (recvQueue, cmdQueue);

			m_prim = new uhE ();
			uSz prepOp = m_firstAn.En (m_prim);
			this.a (recvQueue, prepOp, cmdQueue);

			// The id drives AX. A nonzero value makes AX request another page when this one is
			// used up.
			if (m_prim.Eh () > 0) {
				m_i64ID = (long)m_prim.AY (0)[m_i32IdField];
			} else {
				m_i64ID = 0;
			}

			m_thrAPI.j (cmdQueue.M ().e ());

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.nA (cmdQueue.M ().y (),
					cmdQueue.M ().e (), m_i64ID, m_prim.Eh ());
			}
		}

		/// <summary>
		/// Requests the page that follows id and replaces m_prim with it. The old page is not
		/// released with Eb here; only EI releases a page.
		/// </summary>
		private void FetchMore(long id)
        {
			int requestId = m_parentConn.f ();

			byte[] buf = uNN.R (requestId, m_resDesc.m, m_Adi, id,
				m_parentConn.G ().czg, m_parentConn.G ().czo);
			uhr recvQueue = uhr.s (m_resDesc.h, m_parentConn);
			m_thrAPI.cU (requestId, recvQueue);
			m_parentConn.L (buf);

			uhu page;
			uSz nextOp;
			urE cmdQueue;

			if (m_parentConn.G ().czp >= 3) {
				// The row count passed to X is always 0 here, whereas the request itself was built
				// with czo.
				m_parentConn.X (requestId, m_resDesc.m,
					m_resDesc.k, id, 0);
			}

			page = new uhE ();
			nextOp = m_nextAn.En (page);
			cmdQueue = urE.a (recvQueue, requestId);
			this.a (recvQueue, nextOp, cmdQueue);

			if (page.Eh () > 0) {
				m_i64ID = (long)page.AY (0)[m_i32IdField];
			} else {
				m_i64ID = 0;
			}

			// The position goes back to -1 so that the recursive AX starts at row 0 of the new
			// page.
			m_prim = page;
			m_nSubIndex = -1;

			m_thrAPI.j (cmdQueue.M ().e ());

			if (m_parentConn.G ().czp >= 3) {
				m_parentConn.nA (cmdQueue.M ().y (),
					cmdQueue.M ().e (), m_i64ID, m_prim.Eh ());
			}
		}

		/// <summary>
		/// When the page is used up and the id is nonzero, AX fetches and retries. An empty fetched
		/// page sets the id to 0, so the recursion stops with false. For example, pages of 3 rows
		/// then 0 rows give three trues and then false.
		/// </summary>
		public bool AX () {
			if (m_nSubIndex + 1 < m_prim.Eh ()) {
				m_nSubIndex ++;
				return true;
			} else if (m_i64ID != 0) {
				this.FetchMore (m_i64ID);
				return AX ();
			} else {
				return false;
			}
		}

		public object Ar (int index) {
			object ret;

			ret = m_prim.AY (m_nSubIndex)[index];

			return ret;
		}

		public int Az () {
			int ret;

			ret = m_prim.Eh ();

			return ret;
		}

		public void EI () {
			if (m_prim != null) {
				m_prim.Eb();

				m_prim = null;
			}
		}

		public bool En () {
			var ret = false;

			return ret;
		}

		public bool Ac (int ord) {
			var ret = false;

			return ret;
		}

        public bool EF ()
        {
            var ret = false;

            return ret;
        }
    }

    internal sealed class uSc : 
            uSQ, Tf, uuT {

		public uSc(
			IE sMan, uha sMsConn)
			: base (sMan, sMsConn) {
		}

		public void nX(lIr documents) {
			nb(documents, null);
		}

        public void nb(lIr documents, lXQ generator) {
			// The first call starts the command in B. In BsonTypeCode terms, type 2 (String) is
			// used for "delete", 4 (Array) for "deletes", 3 (Document) for each element and 1
			// (Double) for "limit".
			if (B == null) {
				// first batch
				R = uru.k (
					documents.ev ().UV (), g);

				B = new uuh(
					this);
				B.M ();
                B.D ("delete", 2);
				B.H (documents.ev ().UV ().v());
				B.a ();
                B.D ("deletes", 4);

				// The urr is attached through cS once, on the first batch only.
				documents.ev ().cS (new urr (l,
					g.Y, documents.ev ().s ()));
			}

			// Array elements are keyed by their position as text, so the first element is "0", the
			// next "1", and so on.
			B.D ("" + I, 3);
			this.cr(documents.ev (), generator);
			B.D("limit", 1);
			// The limit is "1" when g.czi is set and "0" otherwise.
			if (g.czi) {
				B.H("1");
			} else {
				B.H("0");
			}

            // The first a() closes the "limit" field and the second closes the element opened with
            // the key I.
            B.a ();
            B.a ();

            ++ I;
        }

		/// <summary>
		/// Finishes and sends the command, then returns one count slot per queued element. The
		/// database check must run first: an hT from T.k becomes a uNS error naming R.
		/// </summary>
		public int[] nl () {
			urv msDs;
			urM msDi;
			uro msRes;

			int[] retVal;
			try {
				T.k (R);
            }
			catch (hT) {
				throw uNS.u (
					"executeQuery",
					"The database '{0}' doesn't exist.",
					new object[] { R });
			}

            // Closes the "deletes" array before x() finishes the command document.
            B.a();
            B.x();

			msDs = new urv(
				R, uNN.O, g.czg);
			msDs.U = -1;	// all
			msDs.g = B;
			msDs.e = new byte[0];

            // The reply is read through a urP built with the field list "ok, n".
            msDi = new urP (g, urI.j ("ok, n", "ok, n"));

            msRes = new uro (T, msDs, msDi);

            // Only one AX call is made on the reply, followed by EI. No rows are read back through
            // Ar.
            msRes.AX ();
            msRes.EI ();

			// Both arrays get one slot per nb call. uTP.f fills them with null as the third
			// argument, whereas uhY passes the collected write errors.
			n = new int[I];
			o = new System.Exception[I];

			uTP.f (n, o, null);

			retVal = n;

			return retVal;
		}
	}

	/// <summary>
	/// Sink that takes reply bytes for one page and stores rows into m_resBdy. m_mgDI carries the
	/// options that subclasses read.
	/// </summary>
	internal abstract class uSz
    {
		protected internal readonly uhu m_resBdy;
		protected internal readonly uNQ m_mgDI;

		/// <summary>
		/// Receives len bytes of reply data starting at i32Pos in a. Calls may arrive in several
		/// chunks.
		/// </summary>
		public abstract void hw(
			byte[] a, int i32Pos, int i32Len);

		protected internal uSz(uNQ aMgDI, uhu r) {
			m_resBdy = r;
			m_mgDI = aMgDI;
		}
	}

    /// <summary>
    /// Rebuilds each document of a reply as JSON text while the uuY parser reports fields through
    /// callbacks on this object. A stack of ue frames keeps a separate text buffer for every open
    /// document or array. When the top-level document closes, its text becomes a single-column row.
    /// </summary>
    internal sealed class uhB :
            uSz, uYM {
		/// <summary>
		/// Row array of one column. A new one is created at each top-level document start, so a
		/// stored row is not overwritten by the next document.
		/// </summary>
		private object[] m_oaCount = null;
		private readonly uuY m_parser;
		private readonly uhB.uk m_uRes;
		/// <summary>
		/// Buffer of the innermost open frame. Scalar callbacks write here, and PO switches it back
		/// to the parent buffer when a nested value ends.
		/// </summary>
		private YaP m_gen;
		public uhB(uNQ aMgDI,
			uhu r) : base (aMgDI, r) {
			m_parser = new uuY (this);
			m_uRes = new uhB.uk ();
		}

        public override void hw(
			byte[] a, int i32Pos, int i32Len) {
			m_parser.B (a, i32Pos, i32Len);
		}

		/// <summary>
		/// An empty string is written as two quotes, and any other string goes through NJ.wZ with
		/// true.
		/// </summary>
		private void WriteString(object i64Val, YaP gen) {
            if (null == i64Val) {
                gen.wz ("null");
            } else {
                if (((string) i64Val).Length == 0) {
                    gen.wz ("\"\"");
                } else {
                    gen.wz (NJ.wZ ((string)i64Val, true));
                }
            }
		}

		/// <summary>
		/// When m_mgDI.I is set, the value is written in $oid form; otherwise it is written wrapped
		/// as ObjectId("...").
		/// </summary>
		private void WriteObjectId(object iVal, YaP gen) {
			if(m_mgDI.I) {
				uhN.f (gen, (string)iVal);
			} else {
				uhN.t (gen, uhN.V, iVal, true);
			}
		}

		private void WriteInt64(object i64Val, YaP gen) {
			if(m_mgDI.I) {
				uhN.s (gen, (long)i64Val);
			} else {
				uhN.t (gen, uhN.I, i64Val, true);
			}
		}

		private void WriteDecimal(object i64Val, YaP gen) {
			if(m_mgDI.I) {
				uhN.x (gen, i64Val);
			} else {
				uhN.t (gen, uhN.U, i64Val, true);
			}
		}

		/// <summary>
		/// Without m_mgDI.I, the long is first formatted by uuS.N and then wrapped as
		/// ISODate("...").
		/// </summary>
		private void WriteDate(
				object i64Val, YaP gen) {
			string strTime;

			if(m_mgDI.I) {
				uhN.H (gen, i64Val);
			} else {
				strTime = uuS.N((long)i64Val);
				uhN.t (gen, uhN.o,
					strTime, true);
			}
		}

		/// <summary>
		/// The long is split into its upper and lower 32 bits. For example, (5L &lt;&lt; 32) | 3
		/// gives 5 and 3, which become "Timestamp(5, 3)" in the wrapper form.
		/// </summary>
		private void WriteTimestamp(
				object i64Val, YaP gen) {
			int[] F;
			F = uhN.p((long)i64Val);

			if(m_mgDI.I) {
				uhN.q (gen, F[0], F[1]);
			} else {
				uhN.t (gen, uhN.r,
					F[0] + ", " + F[1], false);
			}
		}

		/// <summary>
		/// The subtype is read from the parser at the time the value arrives, so it must belong to
		/// this binary value.
		/// </summary>
		private void WriteBinary(object i64Val, YaP gen) {
			int subType = m_parser.R();
			string buf = (string)i64Val;

			if(m_mgDI.I) {
				uhN.W (gen, buf, subType);
			} else {
				uhN.t (gen, uhN.A, subType +
					", \"" + buf + "\"", false);
			}
		}

        private void WriteValue(object i64Val, YaP gen) {
            if (null == i64Val) {
                gen.wz ("null");
            } else {
                gen.wz (i64Val);
            }
		}

		/// <summary>
		/// Every case except Document and Array writes the value into gen. Document and Array have
		/// no case here, because cI and PO handle them.
		/// </summary>
		private void WriteTyped(object val, int type, YaP gen) {
            switch (type) {
                case BsonTypeCode.Double:
                    WriteValue (val, gen);
                    break;
                case BsonTypeCode.String:
                    WriteString (val, gen);
                    break;
                case BsonTypeCode.Binary:
                    WriteBinary (val, gen);
                    break;
                case BsonTypeCode.Undefined:
                    gen.wz (val);
                    break;
                case BsonTypeCode.ObjectId:
                    WriteObjectId (val, gen);
                    break;
                case BsonTypeCode.Boolean:
                    gen.wz (val);
                    break;
                case BsonTypeCode.DateTime:
                    WriteDate (val, gen);
                    break;
                case BsonTypeCode.Null:
                    gen.wz ("null");
                    break;
                case BsonTypeCode.RegularExpression:
                case BsonTypeCode.DbPointer:
                case BsonTypeCode.JavaScript:
                case BsonTypeCode.Symbol:
                case BsonTypeCode.JavaScriptWithScope:
                case BsonTypeCode.Int32:
                    gen.wz (val);
                    break;
                case BsonTypeCode.Timestamp:
                    WriteTimestamp (val, gen);
                    break;
                case BsonTypeCode.Int64:
                    WriteInt64 (val, gen);
                    break;
                case BsonTypeCode.Decimal128:
                    WriteDecimal (val, gen);
                    break;
                case BsonTypeCode.MaxKey:
                case BsonTypeCode.MinKey:
                    gen.wz (val);
                    break;
                case BsonTypeCode.Text:
                    WriteString (val, gen);
                    break;
            }
        }

        /// <summary>
        /// The type comes from m_parser.t(), so a string callback is written according to the
        /// reported BSON type, not the C# type. Text uses the same path as String.
        /// </summary>
        public void PK (string s) {
			int sVal;
			sVal = m_parser.t ();
			this.WriteTyped (s, sVal, m_gen);
        }

		/// <summary>
		/// With s null, the top-level document has ended: its frame is popped and the braced text
		/// is stored as a row. Otherwise, a nested document or array of type t() is closed into its
		/// parent.
		/// </summary>
		public void PO (string s) {
			int nSt;
			uhB.ue u0, u1;

			if (null == s) {
				u0 = m_uRes.p ();

				// handle unusual map
				m_oaCount [0] = "{" + u0.n.ToString () + "}";

				// AU receives the same one-slot array that was filled just before. Text from the
				// buffer is not kept after the row is stored.
				m_resBdy.AU (m_oaCount);
				u0.n = null;
				return;
			}

			nSt = m_parser.t ();

			// Moving up wraps the child text in braces and appends it to the parent buffer, which
			// becomes the current buffer again.
			if (nSt == BsonTypeCode.Document) {
				// move up
				u0 = m_uRes.p ();
				u1 = m_uRes.i ();

				u1.n.wz ("{").wz (u0.n.ToString ()).wz ("}");
				u0.n = null;
				m_gen = u1.n;
				return;
			}
			if (nSt == BsonTypeCode.Array) {
				// move up
				u0 = m_uRes.p ();
				u1 = m_uRes.i ();

				u1.n.wz ("[").wz (u0.n.ToString ()).wz ("]");
				u0.n = null;
				m_gen = u1.n;
				return;
			}
		}

		public void rz(int i32Cnt, string rRD) {
		}

		/// <summary>
		/// With fn null, a new top-level document begins and its frame is pushed. Otherwise, the
		/// field name is written and nested documents or arrays get their own frame. For example,
		/// {a: [1, 2]} pushes the root frame, writes "a": , then pushes an array frame whose two
		/// values get no names.
		/// </summary>
		public void cI(string fn, int nSt) {
			uhB.ue uT, u0, u1;
			if (null == fn) {
				m_oaCount = new object[1];
				uT = new uhB.ue ();

				uT.a = nSt;
				m_uRes.H (uT);
				m_gen = uT.n;
				return;
			}
			// A separator is written only when m_gen.B() is positive, which leaves the first
			// member of a frame without one.
			if (m_gen.B () > 0) {
				m_gen.wz (", ");
			}
			u0 = m_uRes.i ();

			// Members of an array frame are written without names, so an array becomes a plain
			// list of values.
			if (u0.a != BsonTypeCode.Array) {
				m_gen.wz ("\"").wz (fn).wz ("\"").wz (": ");
			}

			if (nSt == BsonTypeCode.Document) {
				u1 = new uhB.ue ();
				u1.a = nSt;
				m_uRes.H (u1);
				m_gen = u1.n;
				return;
			}
			if (nSt == BsonTypeCode.Array) {
				u1 = new uhB.ue ();
				u1.a = nSt;
				m_uRes.H (u1);
				m_gen = u1.n;
				return;
			}
		}

		public void PX(long i64Val) {
			int sVal;
			sVal = m_parser.t ();
			this.WriteTyped (i64Val, sVal, m_gen);
        }

		public void Pz(int i32Val) {
			int sVal;
			sVal = m_parser.t ();
			this.WriteTyped (i32Val, sVal, m_gen);
        }

		public void AI (decimal? dVal) {
			int sVal;
			sVal = m_parser.t ();
			this.WriteTyped (dVal, sVal, m_gen);
        }

		public void An (double? dVal) {
			int sVal;
			sVal = m_parser.t ();
			this.WriteTyped (dVal, sVal, m_gen);
        }

		public void AF (bool bVal) {
			int sVal;
			sVal = m_parser.t ();
			this.WriteTyped (bVal, sVal, m_gen);
        }

	    /// <summary>
	    /// Stack of open frames stored in a linked list. i reads the top, p removes it and H
	    /// pushes. On an empty stack, i and p throw a NullReferenceException.
	    /// </summary>
	    private sealed class uk
	    {
	        private LinkedList<ue> r;
	        public uk() {
	            r = new LinkedList<ue>();
	        }

	        public ue i ()
	        {
	            ue v = r.Last.Value;
	            return v;
	        }

	        public ue p ()
	        {
	            ue v = r.Last.Value;
	            r.RemoveLast ();
	            return v;
	        }

	        public void H (ue t)
	        {
	            r.AddLast (t);
	        }
	    }

	    /// <summary>
	    /// Frame for one open document or array: its type code and its own text buffer.
	    /// </summary>
	    private sealed class ue
	    {
	        public int a;
	        public YaP n = new YaP ();
	    }
	}

    /// <summary>
    /// Builds one batched insert command, adding one document per nb call, and sends it in nl.
    /// Column types, whether an _id column exists and whether nested names force the tree-building
    /// path are all decided once on the first batch and reused by later calls.
    /// </summary>
    internal sealed class uhY : uSQ, Tf {
		public uhY(IE sMan, uha sMsConn) : base (sMan, sMsConn) {
		}

		public void nX(lIr documents) {
			nb(documents, null);
		}

		public void nb(lIr documents, lXQ generator) {
			if (B == null) {
				// first batch
                m_bHaveId = false;
				// Plain mode writes fields straight into B. It is turned off when any column name
				// contains g.D; documents are then built as uYz trees and serialized at the end.
				m_bInsert = true;

				R = uru.k (
					documents.ee ().UV (), g);
                X = documents.ee ().UV ();

                // One type per column, indexed by column position and reused for every row.
                m_xTypes = new int[documents.ee ().UK ().G ()];

                documents.ee ().cS (new urr (l,
					g.Y, documents.ee ().s ()));

                for (
                    int ord = 0; ord < documents.ee ().UK ().G (); ord ++)
                {
                    lTE jsC = documents.ee ().UK ().u(ord);
                    if (NJ.wP ("_id", jsC.s ())) {
                        m_bHaveId = true;
                    }

                    if (jsC.s ().IndexOf (g.D) >= 0) {
                        m_bInsert = false;
                    }

                    m_xTypes [ord] = uIa.D (jsC.q ().L ());
                }

				// The command opens with "insert" as a String holding the target name and
				// "documents" as an Array, using BsonTypeCode values 2 and 4.
				B = new uuh(this);
				B.M ();
				B.D ("insert", 2);
				B.H (documents.ee ().s ());
				B.a ();
				B.D ("documents", 4);
			}

            uYz jsMg = null;
            if (m_bInsert) {
				B.D ("" + I, 3);
            } else {
                jsMg = new uYz ();
                jsMg.P = "" + I;
                jsMg.cwl = BsonTypeCode.Document;
            }

            // When g.czh is set and no column is named _id, each document gets a value from
            // uru.t(), stored with type 7 (ObjectId).
            if (g.czh
				&& (!m_bHaveId))
			{
				if (m_bInsert) {
                    B.D ("_id", 7);
                    B.H (uru.t ());
					B.a ();
				} else {
                    AddField (jsMg, sm_fidId,
						uru.t (), BsonTypeCode.ObjectId);
				}
			}

			// Counts only the columns that take their value from the generator, so generator
			// positions skip literal columns. For example, with columns (a literal, b and c from
			// the generator), b reads u(0) and c reads u(1).
			int iKeyPos = 0;

			for (int ord = 0;
                    ord < documents.ee ().UK ().G (); ord ++)
			{
				object _ieRes = null;
				lTE jsC = documents.ee ().UK ().u (ord);
				// Literal columns use their stored value. _ieRes stays null when the value is of
				// type Null or equals lEh.f().
				if (jsC.YJ ().YF ()) {
					lEh _ieBak = jsC.YJ ().Yh ();
					if ((_ieBak.a () != lET.Null)
						&& (_ieBak != lEh.f ()))
                    {
						_ieRes = _ieBak.u ();
                    }
				} else if (generator != null) {
					lXf jsL = generator.u(iKeyPos);
					if (jsL != null) {
						_ieRes = jsL.s ();
					}
					iKeyPos ++;
				}

				// A missing value is written with the Null type, whatever the column's stored type
				// is.
				int xType = (_ieRes == null
					? BsonTypeCode.Null : this.m_xTypes[ord]);
				if (m_bInsert) {
					B.D(jsC.s (), xType);
					B.H(_ieRes);
					B.a ();
				} else {
					AddField (jsMg, jsC, _ieRes, xType);
				}
            }

            if (m_bInsert) {
				B.a ();
            } else {
                // In tree mode, the whole document built in jsMg is written into B here.
                uIa.D (jsMg, B);
            }


            ++ I;
        }

		/// <summary>
		/// Closes the documents array, optionally adds "ordered", sends the command and maps any
		/// write errors back onto the rows. As in uSc, the database check must pass first.
		/// </summary>
		public int[] nl () {
			urv msDs;
			urM msDi;
			uro msRes;

            lST<YQB> iPos;

			int[] retVal;
			try {
				this.T.k (R);
            }
			catch (hT) {
				throw uNS.u (
					"executeQuery",
					"The database '{0}' doesn't exist.",
					new object[] { R });
			}

			B.a();
            // The "ordered" field is added only when g.R is set, with the value "false" and type 8
            // (Boolean).
            if (g.R) {
				B.D ("ordered", 8);
				B.H ("false");
				B.a ();
			}
			B.x();

			msDs = new urv(
				R, uNN.O, g.czg);
			msDs.U = -1;	// all
			msDs.g = B;
			msDs.e = new byte[0];

			// The reply is read through a urz that uses the static query on $cmd.writeErrors,
			// selecting index, code and errmsg.
			msDi = new urz (g,
                sm_errTable.dbb, sm_errQuery.e,
                sm_errQuery.v);

			msRes = new uro(T, msDs, msDi);

            iPos = new lST<YQB> ();

            // uTP.o collects the reply into iPos before EI, and uTP.f then uses that list to fill
            // the count and exception slots.
            uTP.o (T, msRes, iPos);

            msRes.EI ();

			n = new int[I];
			o = new System.Exception[I];

			uTP.f (n, o, iPos);

			retVal = n;

			return retVal;
		}

		/// <summary>
		/// The column name is split on the first character of g.D into a path, and the converted
		/// value is placed at that path inside mg.
		/// </summary>
		private void AddField(uYz mg, lTE c, object val, int iType) {
			urI jsn = urI.s (c.s (), c.s (),
				",", g.D[0]);

			object jbo = uIa.G (val, iType, false);
			urh.t (jsn, mg, iType, jbo);
		}

        private bool m_bHaveId = false;
        private bool m_bInsert = true;
        private int[] m_xTypes;

        private static readonly uIG sm_errQuery = uIG.i (
			lIr.i ("SELECT " +
            "index, " +
            "code, " +
            "errmsg FROM [$cmd.writeErrors]").e ());
        private static readonly uIK sm_errTable = uIK.o (
			new lId ("$cmd.writeErrors"));
        /// <summary>
        /// Static field initializers run before the static constructor body, so sm_fidId and
        /// sm_schid both exist when u attaches the schema.
        /// </summary>
        private static lTE sm_fidId = new lrh("_id");
        private static lTQ sm_schid = new lTQ(
			new laK("_id", 16, 2000));
        static uhY() {
            sm_fidId.u(sm_schid);
        }
    }
    /// <summary>
    /// Writes a uYz tree as JSON text. m_tooled chooses $-prefixed objects such as {"$oid": ...}
    /// over wrapper calls such as ObjectId(...). m_strBdy decides whether a DateTime value is
    /// written as it stands.
    /// </summary>
    internal sealed class uhN : uhh {
        public uhN(bool i64Val, bool strObj)
        {
			m_tooled = i64Val;
			m_strBdy = strObj;
			m_bWriter = new YaP ();
		}

        /// <summary>
        /// The buffer is reset first, so each call produces text for root alone. The root is
        /// written with qMod false.
        /// </summary>
        public void Am (uYz root)
        {
			m_bWriter.G (0);
			this.WriteValue (m_bWriter, root, false);
			m_str = m_bWriter.ToString ();
		}

		/// <summary>
		/// Returns the text from the last Am call, or null if Am has not run.
		/// </summary>
		public object Er () {
			object retVal = m_str;

			return retVal;
		}

		/// <summary>
		/// A null child writes nothing, although the caller may already have written a separator. A
		/// child without a name writes only its value.
		/// </summary>
		private void WriteMember (YaP buf, uYz val) {
            if (null == val) {
                return;
            }

            if (val.P != null) {
				buf.wz ("\"").wz (val.P).wz ("\"").wz (": ");
			}

			WriteValue (buf, val, true);
		}

		public static void f (YaP bdr, string val) {
			bdr.wz ("{ \"$oid\": \"").wz(val).wz ("\" }");
		}

		public static void s (YaP bdr, long val) {
			bdr.wz ("{ \"$numberLong\": \"").wz(val).wz ("\" }");
		}

		public static void x (YaP bdr, object val) {
			bdr.wz ("{ \"$numberDecimal\": \"").wz(val).wz ("\" }");
		}

		public static void H (YaP bdr, object val) {
			bdr.wz ("{ \"$date\": \"").wz(val).wz ("\" }");
		}

		public static void q (YaP bdr, int high, int low) {
			bdr.wz ("{ \"$timestamp\": { \"t\": ")
				.wz (high).wz ("").wz (low).wz (" } }");
		}

		public static void W (
				YaP bdr, string a, int st) {
			bdr.wz ("{ \"$binary\": \"").wz (a).wz ("\", \"$type\": \"").wz (st).wz ("\" }");
		}

		/// <summary>
		/// Documents write named members and arrays write bare values, both separated by ", ".
		/// Every scalar type goes to a() with the unmasked cwl.
		/// </summary>
		private void WriteValue (YaP bdr, uYz val, bool qMod)
        {
			// Only the low byte selects the case. For example, Text (65535) masks to 255, enters
			// the scalar group, and a() then receives 65535 and writes it as a string.
			switch(val.cwl & 0xFF) {
            case BsonTypeCode.Double:
            case BsonTypeCode.String:
            case BsonTypeCode.Binary:
            case BsonTypeCode.Undefined:
            case BsonTypeCode.ObjectId:
            case BsonTypeCode.Boolean:
            case BsonTypeCode.DateTime:
            case BsonTypeCode.Null:
            case BsonTypeCode.RegularExpression:
            case BsonTypeCode.DbPointer:
            case BsonTypeCode.JavaScript:
            case BsonTypeCode.Symbol:
            case BsonTypeCode.JavaScriptWithScope:
            case BsonTypeCode.Int32:
            case BsonTypeCode.Timestamp:
            case BsonTypeCode.Int64:
            case BsonTypeCode.Decimal128:
            case BsonTypeCode.MaxKey:
            case BsonTypeCode.MinKey:
            case BsonTypeCode.Text:
                {
                    this.a (bdr, val.cwl, val.Y, val.W,
						qMod);
                    break;
                }

            // document
            case BsonTypeCode.Document:
                {
                    bdr.wz ("{");
                    bool first;
                    first = true;
                    for(int childWalker = 0;
						childWalker < val.i(); childWalker++)
                    {
                        if (first == false)
                            bdr.wz (", ");

                        this.WriteMember (bdr, val.M (childWalker));
                        first = false;
                    }
                    bdr.wz ("}");
                    break;
                }
            // list
            case BsonTypeCode.Array:
                {
                    bdr.wz ("[");
                    bool first;
                    first = true;
                    for(int childWalker = 0;
						childWalker < val.i(); childWalker++)
                    {
                        if (first == false)
                            bdr.wz (", ");

                        this.WriteValue (bdr, val.M (childWalker), true);
                        first = false;
                    }
                    bdr.wz ("]");
                    break;
                }
            }
        }

		/// <summary>
		/// type is compared unmasked here, so a cwl with high bits set other than Text matches no
		/// case and writes nothing.
		/// </summary>
		public void a(
			YaP bdr, int type, int subType,
			object val, bool qMod)
		{
			long lVal;
			int[] intBuf;
			switch(type)
            {
			  	case BsonTypeCode.String:
                case BsonTypeCode.Text:
                {
                    if (null == val) {
                        bdr.wz ("null");
                    } else {
                        if (((string)val).Length == 0) {
                            bdr.wz ("\"\"");
                        } else {
                            NJ.Uo (
                                    (string)val, qMod, bdr);
                        }
                    }
                    break;
                }
                case BsonTypeCode.ObjectId:
                    {
						if (m_tooled) {
							f(bdr, (string) val);
						} else {
							t(bdr, V,
								val, true);
						}
						break;
                    }
                case BsonTypeCode.Int64:
                    {
						if (m_tooled) {
							s(bdr, (long) val);
						} else {
							t(bdr, I,
								val, true);
						}
						break;
                    }
                case BsonTypeCode.Decimal128:
                    {
						if (m_tooled) {
							x(bdr, val);
						} else {
							t(bdr, U,
								val, true);
						}
						break;
                    }
                // With m_tooled and m_strBdy, the value is written as it stands. Otherwise it must
                // be a boxed long. A non-negative long is formatted by uuS.k inside $date, while a
                // negative one is written as the raw number.
                case BsonTypeCode.DateTime:
                    {
						if (m_tooled && m_strBdy) {
							H(bdr, val);
						} else {
                            lVal = (long)val;
							if (m_tooled) {
							    if (lVal >= 0) {
								    bdr.wz ("{ \"$date\": \"");
								    uuS.k(bdr, lVal);
								    bdr.wz ("\" }");
							    } else {
								    H(bdr, lVal);
							    }
							} else {
                                N(bdr, o, true);
								uuS.k(bdr, lVal);
                                e(bdr, true);
							}
						}
						break;
                    }
                // The timestamp is split by p into high and low halves before being written, as in
                // uhB.WriteTimestamp.
                case BsonTypeCode.Timestamp:
                    {
                        lVal = (long)val;
                        intBuf = p(lVal);

						if (m_tooled) {
							q(bdr, intBuf[0], intBuf[1]);
						} else {
							t(bdr, r,
								intBuf[0] + ", " + intBuf[1], false);
						}
						break;
                    }
                case BsonTypeCode.Binary:
                    {
                        string buf = (string)val;

						if (m_tooled) {
							W(bdr, buf, subType);
						} else {
							t(bdr, A, subType +
								", \"" + buf + "\"", false);
						}
						break;
                    }
                case BsonTypeCode.Null:
                    {
                        bdr.wz ("null");
                        break;
                    }
                case BsonTypeCode.Double:
                    {
						if (null == val) {
							bdr.wz ("null");
						} else {
							bdr.wz (val);
						}
						break;
                    }
                case BsonTypeCode.Undefined:
                case BsonTypeCode.Boolean:
                case BsonTypeCode.RegularExpression:
                case BsonTypeCode.DbPointer:
                case BsonTypeCode.JavaScript:
                case BsonTypeCode.Symbol:
                case BsonTypeCode.JavaScriptWithScope:
                case BsonTypeCode.Int32:
                case BsonTypeCode.MaxKey:
                case BsonTypeCode.MinKey:
                    {
                        bdr.wz (val);
                        break;
                    }
            }
		}

		/// <summary>
		/// Writes the opening of a wrapper call. For example, tool "NumberLong" gives NumberLong("
		/// with qMod and NumberLong( without.
		/// </summary>
		public static void N(
				YaP bdr, string tool, bool qMod) {
			if (qMod) {
				bdr.wz (tool).wz ("(\"");
			} else {
				bdr.wz (tool).wz ("(");
			}
		}

		public static void e(YaP bdr, bool qMod) {
			if (qMod) {
				bdr.wz ("\")");
			} else {
				bdr.wz (")");
			}
		}

		/// <summary>
		/// For example, t(buf, "NumberLong", 42, true) writes NumberLong("42"), and with false
		/// writes NumberLong(42).
		/// </summary>
		public static void t(
				YaP bdr, string tool, object val, bool qMod) {
			N (bdr, tool, qMod);
			bdr.wz (val);
			e (bdr, qMod);
		}

		public static string v(string care,
				string member, bool qMod) {
			YaP buf = new YaP ();
			t (buf, care, member, qMod);
			string ret = buf.ToString ();

			return ret;
		}

		/// <summary>
		/// The mask keeps 32 bits, and the cast to int wraps values above int.MaxValue in the
		/// default unchecked context. For example, a low half of 0xFFFFFFFF becomes -1.
		/// </summary>
		public static int[] p(long lVal) {
			int high = (int)((lVal >> 32)
				& 0xffffffffL);
			int low = (int)(lVal & 0xffffffffL);
			int[] retVal;
			retVal = new int[] { high, low };

            return retVal;
		}

		public static string V = "ObjectId";
		public static string o = "ISODate";
		public static string r = "Timestamp";
		public static string I = "NumberLong";
		public static string j = "NumberInt";
		public static string A = "BinData";
		public static string U = "NumberDecimal";

		private string m_str = null;

        private readonly bool m_tooled;
        private bool m_strBdy = false;
		private readonly YaP m_bWriter;
    }
    /// <summary>
    /// Writes a uYz tree into a uuh BSON writer. When no writer is given, it makes and finishes its
    /// own; when one is given, the caller starts and finishes it and this class only appends.
    /// </summary>
    internal sealed class uhT : uhh {
		protected internal uhT()
			: this (null) {
		}
        protected internal uhT(uuh bsw) {
			m_bsWriter = bsw;
		}

        /// <summary>
        /// With a supplied writer, M and x are not called here, so the root's fields go into
        /// whatever document the caller has open.
        /// </summary>
        public void Am (uYz root)
        {
			if (null == m_bsWriter) {
				m_bsWriter = new uuh(
					null);
				m_bsWriter.M ();
				WriteNode (root, m_bsWriter);
				m_bsWriter.x ();
			} else {
				WriteNode (root, m_bsWriter);
			}
		}

		/// <summary>
		/// Returns the writer's result from p. This needs either Am to have run or a writer given
		/// to the constructor, because m_bsWriter is otherwise null.
		/// </summary>
		public object Er () {
			object retVal = m_bsWriter.p ();

			return retVal;
		}

		private static void WriteNode(uYz val, uuh out0) {
            switch (val.cwl & 0xFF) {
                case BsonTypeCode.Document:
                case BsonTypeCode.Array:
                {
					// An unnamed node, such as the root, opens no element, so its children land
					// directly in the enclosing document.
					if (null != val.P) {
						out0.D (val.P, val.cwl);
					}
					for(int childWalker = 0;
							childWalker < val.i(); childWalker++)
                    {
                        uYz value0 = val.M (childWalker);

                        WriteNode (value0, out0);
                    }
					if (null != val.P) {
						out0.a ();
					}
                    break;
                }
                case BsonTypeCode.Double:
                case BsonTypeCode.String:
                case BsonTypeCode.Boolean:
                case BsonTypeCode.DateTime:
                case BsonTypeCode.Int32:
                case BsonTypeCode.Int64:
                {
						out0.D (val.P, val.cwl);
                        // string.Concat with one object argument gives its ToString text, or an
                        // empty string for null.
                        out0.H (string.Concat(val.W));
						out0.a ();
						break;
                    }
                case BsonTypeCode.Binary:
					{
						out0.D (val.P, val.cwl);
                        out0.H (string.Concat(val.W));
						out0.a ();
						break;
	                }
                case BsonTypeCode.ObjectId:
					{
						out0.D (val.P, val.cwl);
                        out0.H (string.Concat(val.W));
						out0.a ();
						break;
	                }
                // Null writes a name and type with no value.
                case BsonTypeCode.Null:
                    {
						out0.D (val.P, val.cwl);
						out0.a ();
						break;
                    }
                case BsonTypeCode.RegularExpression:
                    {
						out0.D (val.P, val.cwl);
                        out0.H ((string) val.W);
						out0.a ();
						break;
                    }
                // DbPointer, JavaScript, Symbol, JavaScriptWithScope, Timestamp, MinKey, MaxKey
                // and Undefined add nothing. Decimal128 and Text have no case, so they add nothing
                // either.
                case BsonTypeCode.DbPointer:
                    break;
                case BsonTypeCode.JavaScript:
                    break;
                case BsonTypeCode.Symbol:
                    break;
                case BsonTypeCode.JavaScriptWithScope:
                    break;
                case BsonTypeCode.Timestamp:
                    break;
                case BsonTypeCode.MinKey:
                    break;
                case BsonTypeCode.MaxKey:
                    break;
                case BsonTypeCode.Undefined:
                    break;
            }
        }

        private uuh m_bsWriter;
	}
}
