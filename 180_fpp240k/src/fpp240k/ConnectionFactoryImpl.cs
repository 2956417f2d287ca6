/*
 * Drives request and response exchanges over a connection stream as a reusable template. Start
 * stores the context and stream, runs the OnStart hook and returns the first message. Run then
 * sends that message, plus any follow-ups GetFollowUp chains onto it, in one write. It reads one
 * response, passes it to OnResponse, and asks HandleResponse for the next message, until that
 * returns null. Subclasses cover a handshake, an SSL request, session termination, queries and
 * closing a statement; QueryFlow can pause an exchange by keeping a pending message that
 * CanContinue reports and the next Start resumes from.
 */
using System;
using System.Threading;

namespace fpp240k
{
    internal abstract class MessageFlow<TContext> : NBG where TContext : HeH
    {
        /// <summary>
        /// Set by Start and handed to every hook, so Start has to run before Run or any other
        /// member that uses it.
        /// </summary>
        private TContext context;
        private HKu stream;
        /// <summary>
        /// Message kept by PreparePending for a later run; HasPending tests it and TakePending
        /// hands it out and clears it.
        /// </summary>
        private NAJ pendingMessage;
        /// <summary>
        /// Reused by every SendAll call of this instance; it starts at 100 bytes, only ever grows,
        /// and holds one batch at a time.
        /// </summary>
        private byte[] sendBuffer;
        /// <summary>
        /// Messages for a single write, filled and then cleared inside each pass of Run.
        /// </summary>
        private LpZ<NAJ> outgoing;

        /// <summary>
        /// Returns the next message to send, null to end Run, or NAJ.g to write nothing and read
        /// another response.
        /// </summary>
        protected internal abstract NAJ HandleResponse(TContext context, NAJ sent, HKy response);

        protected internal abstract NAJ CreateFirstMessage(TContext context);

        /// <summary>
        /// Returns the stream stored by Start, so it is null until Start has run.
        /// </summary>
        public HKu GetStream()
        {
            HKu result = stream;
            return result;
        }

        /// <summary>
        /// Each pass queues the current message and keeps appending whatever GetFollowUp chains
        /// after the latest one, so a chain A, then B, then null goes out as a single write of A
        /// and B. After a terminate (NGN) or cancel (NAM) message the loop ends without reading.
        /// Otherwise one response is read, OnResponse sees it first (its bool is ignored here), and
        /// HandleResponse chooses the next message. A null from HandleResponse ends the loop.
        /// </summary>
        internal void Run(NAJ first, HKu output)
        {
            NAJ message = first;
            while (message != null)
            {
                outgoing.Add(message);
                NAJ next = NextAfterSent(message);
                while (next != null)
                {
                    message = next;
                    outgoing.Add(message);
                    next = NextAfterSent(message);
                }

                SendAll(outgoing, output);
                outgoing.Clear();
                // The test looks at the last message of the batch, which is the one held in
                // message after the chaining loop.
                if (message is NGN || message is NAM)
                {
                    break;
                }

                // The same stream passed as output is also the one the response is read from.
                HKy response = ReadResponse(output);
                Notify(response);
                message = ProcessResponse(message, response);
            }
        }

        /// <summary>
        /// Asks the GetFollowUp hook with the stored context; a null answer closes the batch for
        /// the current write.
        /// </summary>
        private NAJ NextAfterSent(NAJ sent)
        {
            NAJ next = GetFollowUp(context, sent);
            return next;
        }

        private NAJ ProcessResponse(NAJ sent, HKy response)
        {
            NAJ next = this.HandleResponse(context, sent, response);
            return next;
        }

        /// <summary>
        /// The bool returned by OnResponse is dropped here.
        /// </summary>
        private void Notify(HKy response)
        {
            OnResponse(context, response);
        }

        /// <summary>
        /// Serializes the whole batch into sendBuffer and writes it with a single output.V call.
        /// </summary>
        private void SendAll(LpZ<NAJ> messages, HKu output)
        {
            int length = 0;
            NfB<NAJ> enumerator = messages.u();
            try
            {
                while (enumerator.MoveNext())
                {
                    NAJ message = enumerator.Current;
                    // Messages of kind FrontendMessageType.r are skipped and never written. This lets NAJ.g act as
                    // a read-only step.
                    if (message.Qj().Fr(FrontendMessageType.r))
                    {
                        continue;
                    }

                    message.m((byte[])null, (HeH)context);
                    // Logging happens only while Heu.m is set; the line names the connection, this
                    // flow's ToString text and the message.
                    if (Heu.m)
                    {
                        Heu.T(6, context.T(), "Client: {0}", new object[]
                        {
                            string.Concat("connection(", context.T().E(), ") [", ToString(), "]", message)
                        });
                    }

                    byte[] bytes = message.p();
                    // Growth example: with 80 bytes queued and a 50-byte message, end is 130,
                    // which is over 100. A 260-byte buffer is made, and the first 80 bytes are
                    // copied over before the new ones are appended.
                    int end = length + bytes.Length;
                    if (end > sendBuffer.Length)
                    {
                        byte[] grown = new byte[end * 2];
                        NfJ.p(sendBuffer, 0, grown, 0, length);
                        sendBuffer = grown;
                    }
                    NfJ.p(bytes, 0, sendBuffer, length, bytes.Length);
                    length = end;
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            // A batch made only of skipped messages leaves length at 0, so nothing is written and
            // Run goes straight to reading.
            if (length > 0)
            {
                output.V(sendBuffer, length);
            }
        }

        private HKy ReadResponse(HKu input)
        {
            // HKy.n builds the response from the stream, given the context and this flow's
            // ToString text.
            HKy response = HKy.n((HeH)context, input, ToString());
            return response;
        }

        private void BeginFlow()
        {
            OnStart(context);
        }

        /// <summary>
        /// Must come before Run. It stores the context and stream that every other member uses,
        /// then calls OnStart and then CreateFirstMessage. Because of that order, work done in
        /// OnStart, such as QueryFlow's logging, happens before the first message is built.
        /// </summary>
        internal NAJ Start(TContext context, HKu stream)
        {
            this.context = context;
            this.stream = stream;
            BeginFlow();
            NAJ first = CreateFirstMessage(context);
            return first;
        }

        /// <summary>
        /// Delegates to the CanContinue hook, whose base answer is false.
        /// </summary>
        internal bool IsContinuing()
        {
            bool result = CanContinue(context);
            return result;
        }

        internal void PreparePending(bool force)
        {
            // force counts only when the context's Qk() is also true; the hook's result replaces
            // any earlier pending message, even when that result is null.
            pendingMessage = CreatePendingMessage(context, force && context.Qk());
        }

        /// <summary>
        /// Passes the pending message through ResolvePending and clears it in finally. It is
        /// therefore cleared even when ResolvePending throws, and each pending message can be taken
        /// once.
        /// </summary>
        internal NAJ TakePending()
        {
            try
            {
                return ResolvePending(context, pendingMessage);
            }
            finally
            {
                pendingMessage = null;
            }
        }

        internal bool HasPending()
        {
            bool result = pendingMessage != null;
            return result;
        }

        /// <summary>
        /// The hooks below default to no start work, no response handling, no chained follow-up, no
        /// pending message, the pending message returned unchanged, and no continuation.
        /// </summary>
        protected internal virtual void OnStart(TContext context)
        {
        }

        protected internal virtual bool OnResponse(TContext context, HKy response)
        {
            return false;
        }

        protected internal virtual NAJ GetFollowUp(TContext context, NAJ sent)
        {
            return null;
        }

        protected internal virtual NAJ CreatePendingMessage(TContext context, bool force)
        {
            return null;
        }

        protected internal virtual NAJ ResolvePending(TContext context, NAJ pending)
        {
            return pending;
        }

        protected internal virtual bool CanContinue(TContext context)
        {
            return false;
        }

        protected MessageFlow()
        {
            pendingMessage = null;
            sendBuffer = new byte[100];
            outgoing = new LpZ<NAJ>();
        }
    }

    /// <summary>
    /// Startup exchange on a HeO context. It sends NAv, or a single NAM when the context is a HeJ
    /// cancel request. It then answers authentication requests and records key data and server
    /// parameters until BackendMessageType.Q arrives.
    /// </summary>
    internal sealed class HandshakeFlow : MessageFlow<HeO>
    {
        /// <summary>
        /// Taken from the BackendMessageType.E key data response and also copied into the context.
        /// </summary>
        private int processId;
        private int secretKey;
        /// <summary>
        /// The list returned by context.B(); parameter statuses are appended to it, not to a copy.
        /// </summary>
        private LpZ<string[]> parameters;
        /// <summary>
        /// When true, Run stops right after NAM is written, and unmatched responses make
        /// HandleResponse return null instead of NAJ.g.
        /// </summary>
        private bool isCancelRequest;

        protected internal override NAJ CreateFirstMessage(HeO context)
        {
            parameters = context.B();
            isCancelRequest = context is HeJ;
            NAJ message;
            if (!isCancelRequest)
            {
                message = new NAv();
            }
            else
            {
                HeJ cancel = (HeJ)context;
                message = new NAM(cancel.m(), cancel.J());
            }
            return message;
        }

        protected internal override NAJ HandleResponse(HeO context, NAJ sent, HKy response)
        {
            // For authentication requests the predicates are tested in order, and the first true
            // one picks the reply. When K() is true none of them is tested, and the method falls
            // through to the final return.
            if (response.Qj().Fr(BackendMessageType.x))
            {
                HKq authentication = (HKq)response;
                if (!authentication.K())
                {
                    if (authentication.d())
                    {
                        return new NAr();
                    }
                    if (authentication.I())
                    {
                        return new NAX(authentication.f());
                    }
                    if (authentication.R())
                    {
                        return new NAi(authentication.f());
                    }
                    if (authentication.y())
                    {
                        // y() needs no reply: NAJ.g writes nothing and reads the next response.
                        return NAJ.g;
                    }
                    if (authentication.L())
                    {
                        return new NAu(authentication.f());
                    }
                    if (authentication.S())
                    {
                        return new NAw(authentication.f());
                    }
                    if (authentication.J())
                    {
                        // J() stores f() on the context instead of answering; like a true n(), it
                        // falls through to keep reading.
                        context.g(authentication.f());
                    }
                    else if (authentication.B())
                    {
                        return new NAc(authentication.f());
                    }
                    else if (!authentication.n())
                    {
                        if (authentication.q())
                        {
                            return new NAs();
                        }
                        // Any authentication kind that matches none of the checks above ends the
                        // handshake with this exception.
                        throw new Exception("Not supported authorization method");
                    }
                }
            }
            else if (response.Qj().Fr(BackendMessageType.E))
            {
                HKG keyData = (HKG)response;
                this.processId = keyData.T();
                this.secretKey = keyData.q();
                context.n(this.processId);
                context.B(this.secretKey);
            }
            else if (response.Qj().Fr(BackendMessageType.i))
            {
                HKZ status = (HKZ)response;
                string name = status.V();
                string value = status.n();
                // When vG.Yo matches the name against timezone, the value is stored under
                // servertimezone.
                if (vG.Yo(name, "timezone"))
                {
                    name = "servertimezone";
                }
                parameters.Add(new string[] { name, value });
            }
            else if (response.Qj().Fr(BackendMessageType.Q))
            {
                // BackendMessageType.Q ends the handshake by returning null.
                return null;
            }

            // Any other response keeps the handshake reading, except for a cancel request, which
            // ends here.
            return isCancelRequest ? null : NAJ.g;
        }

        public override string ToString()
        {
            string str = "Handshake";
            return str;
        }
    }

    /// <summary>
    /// Asks for a secure connection with NAp and ends after the first response.
    /// </summary>
    internal sealed class SslHandshakeFlow : MessageFlow<HeO>
    {
        protected internal override NAJ HandleResponse(HeO context, NAJ sent, HKy response)
        {
            // Only HKA responses are examined. If n() is false the handshake throws; otherwise
            // context.T().OE().d() runs. Every response returns null, so the flow ends after one
            // read.
            if (response is HKA)
            {
                if (!((HKA)response).n())
                {
                    throw new Exception("Server declined secure connection");
                }
                context.T().OE().d();
            }
            return null;
        }

        protected internal override NAJ CreateFirstMessage(HeO context)
        {
            // Calls V() on the stream stored by Start before the message is built; this relies on
            // Start setting the stream before it calls CreateFirstMessage.
            GetStream().V();
            NAJ message = new NAp();
            return message;
        }

        public override string ToString()
        {
            string str = "Handshake with SSL";
            return str;
        }
    }

    /// <summary>
    /// Sends NGN alone. Run stops right after writing NGN, so HandleResponse is not reached through
    /// Run.
    /// </summary>
    internal sealed class TerminateFlow : MessageFlow<HeD>
    {
        protected internal override NAJ HandleResponse(HeD context, NAJ sent, HKy response)
        {
            return null;
        }

        protected internal override NAJ GetFollowUp(HeD context, NAJ sent)
        {
            return null;
        }

        protected internal override NAJ CreateFirstMessage(HeD context)
        {
            NAJ message = new NGN();
            return message;
        }

        public override string ToString()
        {
            string str = "Terminate session";
            return str;
        }
    }

    /// <summary>
    /// Runs a query and routes each response into the query's result object E(): row descriptions,
    /// data rows, command status and errors. On every 1000th row it can keep a pending NAJ.g, which
    /// makes HandleResponse return null so Run stops. CanContinue and CreateFirstMessage then let
    /// the next Start resume reading from the stream.
    /// </summary>
    internal class QueryFlow<TQuery> : MessageFlow<TQuery> where TQuery : Hep
    {
        /// <summary>
        /// Rows seen since the last row description; it is reset to 0 on each BackendMessageType.H.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Set by command completion (F) and cleared by Q. While it is set, the next row
        /// description is treated as the start of another result set.
        /// </summary>
        private bool commandCompleted;
        /// <summary>
        /// Lets OnStart log the query at most once per instance, even when the flow is started
        /// again to resume.
        /// </summary>
        private bool queryLogged;
        /// <summary>
        /// Once an error response has been seen, the Q branch of OnResponse returns false.
        /// </summary>
        private bool hasError = false;

        protected internal virtual NAJ CreateQueryMessage(TQuery query)
        {
            NAJ message = new NAy(query.O());
            return message;
        }

        /// <summary>
        /// Logs the query text with its timeout. The timeout is 0 when E() is null, and it is only
        /// mentioned in the log when it is above 0.
        /// </summary>
        protected internal override void OnStart(TQuery query)
        {
            string text = query.O();
            if (!queryLogged)
            {
                int timeout = query.E() == null ? 0 : query.E().rr();
                // When NBf.dhe is set, a COPY statement is logged with everything after the first
                // occurrence of from hidden. Example: for COPY t FROM '/x', from is found at index
                // 7 and the character before it is a space, so the log shows COPY t FROM ****.
                // Only the logged text changes.
                if (NBf.dhe && !vG.nv(text))
                {
                    string lower = text.ToLower();
                    if (lower.StartsWith("copy "))
                    {
                        int fromIndex = lower.IndexOf("from");
                        if (fromIndex > 0 && (lower[fromIndex - 1] == '\n' || lower[fromIndex - 1] == '"' || lower[fromIndex - 1] == ' '))
                        {
                            text = Npe.p(text, 0, fromIndex + 4) + " ****";
                        }
                    }
                }

                if (timeout > 0)
                {
                    ((HeH)query).T().p(3, (pJ)pf.a, "Query to send (with query timeout {0} secs): {1}", new object[] { timeout, text });
                }
                else
                {
                    ((HeH)query).T().p(3, (pJ)pf.a, "Query to send: {0}", new object[] { text });
                }
            }

            queryLogged = true;
        }

        protected internal override NAJ CreateFirstMessage(TQuery query)
        {
            // A pending message left by the previous run is resumed instead of sending the query
            // again.
            NAJ message = this.HasPending() ? TakePending() : CreateQueryMessage(query);
            return message;
        }

        /// <summary>
        /// A pending message means reading was paused, so null stops Run. Otherwise the
        /// connection's Tp() decides first, and the listed kinds (F, g, H, i, k, m, T, u and Y)
        /// keep Run reading with NAJ.g. Anything else, such as Q, ends Run unless Tp() returned
        /// true.
        /// </summary>
        protected internal override NAJ HandleResponse(TQuery query, NAJ sent, HKy response)
        {
            NAJ next;
            if (this.HasPending())
            {
                next = null;
            }
            else
            {
                bool keepReading = ((HeH)query).T().Tp(response);
                if (!keepReading)
                {
                    keepReading = response.Qj().Fr(BackendMessageType.k) || response.Qj().Fr(BackendMessageType.H) || response.Qj().Fr(BackendMessageType.m) || response.Qj().Fr(BackendMessageType.i) || response.Qj().Fr(BackendMessageType.Y) || response.Qj().Fr(BackendMessageType.g) || response.Qj().Fr(BackendMessageType.T) || response.Qj().Fr(BackendMessageType.F) || response.Qj().Fr(BackendMessageType.u);
                }
                next = keepReading ? NAJ.g : null;
            }
            return next;
        }

        protected internal override bool OnResponse(TQuery query, HKy response)
        {
            if (response.Qj().Fr(BackendMessageType.F))
            {
                query.E().B(((HLL)response).p(), (string)null, false);
                this.commandCompleted = true;
                return true;
            }

            if (response.Qj().Fr(BackendMessageType.l))
            {
                query.E().B("Suspended", (string)null, false);
                return true;
            }

            if (response.Qj().Fr(BackendMessageType.T))
            {
                HKB error = (HKB)response;
                string message = error.H();
                query.E().B((string)null, message, error.f());
                if (error.f())
                {
                    Heu.O(3, ((HeH)query).T(), message);
                }
                this.hasError = true;
                return false;
            }

            if (response.Qj().Fr(BackendMessageType.Q))
            {
                // Clearing commandCompleted means a following row description is treated as the
                // first of its exchange again.
                this.commandCompleted = false;
                NGO status = ((HLK)response).R();
                ((HeH)query).T().bH(status);
                // At BackendMessageType.Q the return value is true only when no error response came in during
                // this exchange.
                return !this.hasError;
            }

            if (response.Qj().Fr(BackendMessageType.k))
            {
                // Rows are dropped uncounted when J() is set. They are also dropped after the
                // first row when C() is set, and after counting when H() is set.
                if (query.J())
                {
                    return false;
                }

                this.rowCount++;
                if (query.C() && this.rowCount > 1)
                {
                    return false;
                }
                if (query.H())
                {
                    return false;
                }

                try
                {
                    if (query.E().C() == null)
                    {
                        // Without column info from E().C() a row cannot be decoded, so the
                        // exchange is treated as broken.
                        throw new CommunicationBrokenException("Lost server packets");
                    }
                    object[] row = ((HLJ)response).K(query.u(), query.E().va(), query.E().C());
                    query.E().W(row);
                }
                catch (Exception ex)
                {
                    if (Heu.m)
                    {
                        Heu.O(6, ((HeH)query).T(), "Broken server packet" + DescribePacket(response));
                    }
                    string message = ex.Message + "(broken server packet)";
                    if (Heu.m)
                    {
                        string threadId = Thread.CurrentThread.ManagedThreadId.ToString();
                        message = "[" + threadId + "]:" + message;
                    }
                    throw new CommunicationBrokenException(message);
                }

                // At rowCount 1000, 2000 and so on, PreparePending(true) reaches
                // CreatePendingMessage with true if the context's Qk() holds. The pending NAJ.g
                // then makes HandleResponse stop Run. Every other row passes false, which resets
                // the pending message to null.
                PreparePending(this.rowCount % 1000 == 0);
                return true;
            }

            if (response.Qj().Fr(BackendMessageType.g))
            {
                string[] notice = ((HLH)response).S();
                NpD text = new NpD("(").bY(notice[0]).bY(") ").bY(notice[1]);
                Heu.T(4, ((HeH)query).T(), "Server notice {0}:", new object[] { text.ToString() });
            }
            else if (response.Qj().Fr(BackendMessageType.H))
            {
                HLe description = (HLe)response;
                eNA[] fields = description.K();
                NAL.JF columns = NAL.q(fields, false);
                short[] formats = description.g();
                // A description after a completed command begins another result set, so a pending
                // message is prepared, subject to Qk(). It is taken back and dropped when E().V()
                // rejects the new columns or H() is set, so reading pauses only when the new set
                // is accepted.
                if (this.commandCompleted)
                {
                    this.commandCompleted = false;
                    PreparePending(true);
                    if (!(query.E().V(columns, formats) && !query.H()))
                    {
                        TakePending();
                    }
                }
                else
                {
                    query.E().L(columns, formats);
                }
                this.rowCount = 0;
            }
            else if (response.Qj().Fr(BackendMessageType.m))
            {
                long[] values = ((HLD)response).p();
                query.E().I(values);
            }

            return false;
        }

        private string DescribePacket(HKy response)
        {
            string text = "";
            return text;
        }

        protected internal override bool CanContinue(TQuery query)
        {
            bool result = this.HasPending();
            return result;
        }

        /// <summary>
        /// Only a forced call creates a message. It logs min(1000, rowCount) and the running total,
        /// for example 1000 (total 2000) at 2000 rows, calls E().n() and returns NAJ.g.
        /// </summary>
        protected internal override NAJ CreatePendingMessage(TQuery query, bool force)
        {
            NAJ message;
            if (!force)
            {
                message = null;
            }
            else
            {
                Heu.T(4, ((HeH)query).T(), "Fetched {0} rows (total {1})", new object[]
                {
                    1000 > this.rowCount ? this.rowCount : 1000,
                    this.rowCount
                });
                query.E().n();
                message = NAJ.g;
            }
            return message;
        }

        public override string ToString()
        {
            string str = "Run query";
            return str;
        }
    }

    /// <summary>
    /// Closes the statement named by I() with NAZ(false, ...), which is logged only while Heu.m is
    /// set.
    /// </summary>
    internal sealed class CloseStatementFlow : MessageFlow<Hev>
    {
        protected internal override NAJ CreateFirstMessage(Hev statement)
        {
            if (Heu.m)
            {
                Heu.O(6, statement.T(), "Closing statement: " + statement.I());
            }
            NAJ message = new NAZ(false, statement.I());
            return message;
        }

        /// <summary>
        /// After the close-complete response (BackendMessageType.V), reading continues until the end of the
        /// exchange.
        /// </summary>
        protected internal override NAJ HandleResponse(Hev statement, NAJ sent, HKy response)
        {
            NAJ next;
            if (response.Qj().Fr(BackendMessageType.V))
            {
                next = NAJ.g;
            }
            else
            {
                next = null;
            }
            return next;
        }

        protected internal override NAJ GetFollowUp(Hev statement, NAJ sent)
        {
            NAJ next;
            // A close message of kind FrontendMessageType.m is followed by NAT in the same write.
            if (sent.Qj().Fr(FrontendMessageType.m))
            {
                next = new NAT();
            }
            else
            {
                next = base.GetFollowUp(statement, sent);
            }
            return next;
        }

        public override string ToString()
        {
            return "Close statement";
        }
    }
}
