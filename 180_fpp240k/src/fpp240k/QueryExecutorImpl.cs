/*
 * Query flows built on QueryFlow for the extended exchange, a prepare-only run, and streamed bulk
 * and COPY FROM input, plus helpers that render values into SQL text. Each flow picks its first
 * message and chains follow-ups with GetFollowUp, so several messages share one write.
 * HandleResponse decides which responses keep Run reading and which send something new.
 * ExtendedQueryFlow tracks portal suspension, so its next run continues the portal with NAG
 * instead of sending NAB again.
 */
using System;

namespace fpp240k
{
    internal class ExtendedQueryFlow : QueryFlow<HeM>
    {
        /// <summary>
        /// Set by BackendMessageType.W in SC() mode; the following Q then sends NAq as a second
        /// round trip.
        /// </summary>
        private bool parseCompleted;
        /// <summary>
        /// Set by OnResponse when a named portal is suspended; read and cleared by TakeSuspended.
        /// </summary>
        private bool portalSuspended;
        /// <summary>
        /// True when the query names a portal. It leads to one NAZ(true, ...) on the first Q that
        /// does not follow a suspension.
        /// </summary>
        private bool closePortal;
        private string portalName;

        /// <summary>
        /// Returns the flag and clears it in finally, so each suspension is acted on once.
        /// </summary>
        protected internal bool TakeSuspended()
        {
            try
            {
                return this.portalSuspended;
            }
            finally
            {
                this.portalSuspended = false;
            }
        }

        protected internal override NAJ CreateFirstMessage(HeM query)
        {
            // portalName is recorded only while Heu.m is set and is used only by ToString.
            closePortal = !vG.nv(query.X());
            if (Heu.m)
            {
                portalName = query.X();
            }
            NAJ message = base.CreateFirstMessage(query);
            return message;
        }

        /// <summary>
        /// After a suspension, portal X() is continued with NAG; otherwise NAB is built from the
        /// query text O(), B() and I().
        /// </summary>
        protected internal override NAJ CreateQueryMessage(HeM query)
        {
            NAJ message;
            if (!this.TakeSuspended())
            {
                message = new NAB(query.O(), query.B(), query.I());
            }
            else
            {
                message = new NAG(query.X());
            }
            return message;
        }

        /// <summary>
        /// The checks run in order: the SC() parse step, then the portal close on Q, then the
        /// keep-reading kinds W, p, l and V. Everything else falls to QueryFlow, where Q normally
        /// ends Run.
        /// </summary>
        protected internal override NAJ HandleResponse(HeM query, NAJ sent, HKy response)
        {
            if (query.T().SC())
            {
                if (response.Qj().Fr(BackendMessageType.W))
                {
                    parseCompleted = true;
                }
                else if (response.Qj().Fr(BackendMessageType.Q) && parseCompleted)
                {
                    parseCompleted = false;
                    return new NAq(query.X(), query.I(), query.B());
                }
            }

            if (response.Qj().Fr(BackendMessageType.Q) && closePortal && !this.portalSuspended)
            {
                closePortal = false;
                return new NAZ(true, query.X());
            }

            bool keepReading = response.Qj().Fr(BackendMessageType.W) || response.Qj().Fr(BackendMessageType.p) || response.Qj().Fr(BackendMessageType.l) || response.Qj().Fr(BackendMessageType.V);
            return keepReading ? NAJ.g : base.HandleResponse(query, sent, response);
        }

        /// <summary>
        /// Maps the kind of the message just queued to the next message in the same write, with a
        /// different mapping when SC() is set. Kind m is followed by NAT in both modes, and an
        /// unmapped kind goes to the base, which ends the chain.
        /// </summary>
        protected internal override NAJ GetFollowUp(HeM query, NAJ sent)
        {
            if (query.T().SC())
            {
                if (sent.Qj().Fr(FrontendMessageType.B))
                {
                    return new NAA(false, query.I());
                }
                if (sent.Qj().Fr(FrontendMessageType.g))
                {
                    return new NAT();
                }
                if (sent.Qj().Fr(FrontendMessageType.K))
                {
                    return new NAG(query.X());
                }
                if (sent.Qj().Fr(FrontendMessageType.U))
                {
                    return new NAT();
                }
            }
            else
            {
                if (sent.Qj().Fr(FrontendMessageType.B))
                {
                    return new NAq(query.X(), query.I(), query.B());
                }
                if (sent.Qj().Fr(FrontendMessageType.K))
                {
                    return new NAA(true, query.X());
                }
                if (sent.Qj().Fr(FrontendMessageType.g))
                {
                    return new NAG(query.X());
                }
                if (sent.Qj().Fr(FrontendMessageType.U))
                {
                    return new NAT();
                }
            }

            NAJ next;
            if (sent.Qj().Fr(FrontendMessageType.m))
            {
                next = new NAT();
            }
            else
            {
                next = base.GetFollowUp(query, sent);
            }
            return next;
        }

        protected internal override bool OnResponse(HeM query, HKy response)
        {
            if (response.Qj().Fr(BackendMessageType.l))
            {
                // Suspension is recorded only for a named portal when T().Ov() is 0. In that case
                // true is returned without the base, which would otherwise set the Suspended
                // status.
                this.portalSuspended = !vG.nv(query.X()) && query.T().Ov() == 0;
                if (this.portalSuspended)
                {
                    return true;
                }
            }
            bool result = base.OnResponse(query, response);
            return result;
        }

        public bool IsSuspended()
        {
            bool result = this.portalSuspended;
            return result;
        }

        public override string ToString()
        {
            string str = vG.nv(portalName) ? "Run query (extended)" : "Run query (extended, portal '" + portalName + "')";
            return str;
        }
    }

    /// <summary>
    /// Sends NAB, alone or followed by NAA and NAT, and keeps reading through BackendMessageType.W.
    /// </summary>
    internal sealed class PrepareQueryFlow : QueryFlow<HeM>
    {
        protected internal override NAJ CreateFirstMessage(HeM query)
        {
            NAJ message = new NAB(query.O(), query.B(), query.I());
            return message;
        }

        protected internal override NAJ HandleResponse(HeM query, NAJ sent, HKy response)
        {
            NAJ next;
            if (response.Qj().Fr(BackendMessageType.W))
            {
                next = NAJ.g;
            }
            else
            {
                next = base.HandleResponse(query, sent, response);
            }
            return next;
        }

        protected internal override NAJ GetFollowUp(HeM query, NAJ sent)
        {
            NAJ next;
            // After the parse message (FrontendMessageType.B), NAA is chained when J() or SC() is set. Otherwise
            // NAT follows directly.
            if (sent.Qj().Fr(FrontendMessageType.B))
            {
                if (query.J() || query.T().SC())
                {
                    next = new NAA(false, query.I());
                }
                else
                {
                    next = new NAT();
                }
            }
            else if (sent.Qj().Fr(FrontendMessageType.g))
            {
                next = new NAT();
            }
            else
            {
                next = base.GetFollowUp(query, sent);
            }
            return next;
        }

        public override string ToString()
        {
            return "Prepare query";
        }
    }

    /// <summary>
    /// Behaves like ExtendedQueryFlow, except that a fresh run starts with NAq for the portal
    /// instead of NAB.
    /// </summary>
    internal sealed class BindExecuteFlow : ExtendedQueryFlow
    {
        protected internal override NAJ CreateQueryMessage(HeM query)
        {
            NAJ message;
            if (!this.TakeSuspended())
            {
                message = new NAq(query.X(), query.I(), query.B());
            }
            else
            {
                message = new NAG(query.X());
            }
            return message;
        }

        public override string ToString()
        {
            return "Bind and exec with parameters";
        }
    }

    /// <summary>
    /// Streams text chunks from query.B() as NGL messages, and ends the input with NGe once B()
    /// returns null.
    /// </summary>
    internal sealed class BulkQueryFlow : QueryFlow<Hei>
    {
        private bool finished;

        /// <summary>
        /// Once finished is set it returns null, so neither GetFollowUp nor HandleResponse sends
        /// anything further.
        /// </summary>
        private NAJ NextChunk(Hei query)
        {
            NAJ message;
            if (finished)
            {
                message = null;
            }
            else
            {
                string text = query.B();
                if (text != null)
                {
                    message = new NGL(text);
                }
                else
                {
                    finished = true;
                    message = new NGe();
                }
            }
            return message;
        }

        public static NpD AppendValues(ParameterList parameters, NBq connection, NpD builder, LpZ<object> values)
        {
            NpD result = AppendValueList(parameters, connection, builder, values, "'", "''", ",", null, false, "null");
            return result;
        }

        public static NpD AppendLiterals(NBq connection, NpD builder, LpZ<object> values, string format, string nullText, string separator)
        {
            NpD result = AppendValueList(null, connection, builder, values, "'", "''", separator, format, true, nullText);
            return result;
        }

        /// <summary>
        /// Renders values joined by separator. An eHN becomes $n, null becomes nullText, NNe and
        /// byte[] are written by connection.m, and the rest come from connection.q with quote
        /// doubled, so O'Brien becomes 'O''Brien' when NBq.p asks for quotes. Backslashes are
        /// doubled when NBf.dhe is set and keepBackslashes is false, as in AppendValues. Null
        /// characters are removed from quoted text when SL() is true.
        /// </summary>
        public static NpD AppendValueList(ParameterList parameters, NBq connection, NpD builder, LpZ<object> values, string quote, string escapedQuote, string separator, string format, bool keepBackslashes, string nullText)
        {
            bool appended = false;
            bool removeNullChars = connection.SL();
            NfB<object> enumerator = values.u();
            try
            {
                while (enumerator.MoveNext())
                {
                    object value = enumerator.Current;
                    if (appended)
                    {
                        builder.bY(separator);
                    }
                    appended = true;

                    if (value is eHN)
                    {
                        int index = parameters.Add((eHN)value);
                        // Add returns the list size after adding, so the first parameter becomes
                        // $1 and the second $2.
                        builder.bY("$").bY((object)index);
                    }
                    else if (value == null)
                    {
                        builder.bY(nullText);
                    }
                    else if (value is NNe || value is byte[])
                    {
                        connection.m(value, builder);
                    }
                    else
                    {
                        string text = connection.q(value, (NpD)null, format);
                        text = text.Replace(quote, escapedQuote);
                        if (NBf.dhe && !keepBackslashes)
                        {
                            text = text.Replace("\\", "\\\\");
                        }

                        bool needsQuotes = NBq.p(value);
                        if (needsQuotes)
                        {
                            builder.bY(quote);
                            if (removeNullChars)
                            {
                                text = text.Replace("\0", "");
                            }
                            builder.bY(text);
                            builder.bY(quote);
                        }
                        else
                        {
                            builder.bY(text);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return builder;
        }

        protected internal override NAJ GetFollowUp(Hei query, NAJ sent)
        {
            // Chunks are chained until an FrontendMessageType.n message is queued, and then the flow waits for the
            // server. A later BackendMessageType.O response asks for the next chunk.
            NAJ next = sent.Qj().Fr(FrontendMessageType.n) ? null : NextChunk(query);
            return next;
        }

        protected internal override NAJ HandleResponse(Hei query, NAJ sent, HKy response)
        {
            NAJ next = response.Qj().Fr(BackendMessageType.O) ? NextChunk(query) : base.HandleResponse(query, sent, response);
            return next;
        }

        public override string ToString()
        {
            return "Run bulk query";
        }

        public sealed class ParameterList
        {
            private LpZ<eHN> parameters = new LpZ<eHN>();

            public int Add(eHN parameter)
            {
                parameters.Add(parameter);
                int count = parameters.Pc();
                return count;
            }

            public LpZ<eHN> GetParameters()
            {
                LpZ<eHN> result = parameters;
                return result;
            }
        }
    }

    /// <summary>
    /// Works like BulkQueryFlow, but sends byte chunks from query.J() as NGK messages.
    /// </summary>
    internal sealed class CopyFromFlow : QueryFlow<Hew>
    {
        internal bool finished;

        private NAJ NextChunk(Hew query)
        {
            NAJ message;
            if (finished)
            {
                message = null;
            }
            else
            {
                byte[] data = query.J();
                if (data != null)
                {
                    message = new NGK(data);
                }
                else
                {
                    finished = true;
                    message = new NGe();
                }
            }
            return message;
        }

        protected internal override NAJ GetFollowUp(Hew query, NAJ sent)
        {
            NAJ next = sent.Qj().Fr(FrontendMessageType.n) ? null : NextChunk(query);
            return next;
        }

        protected internal override NAJ HandleResponse(Hew query, NAJ sent, HKy response)
        {
            NAJ next = response.Qj().Fr(BackendMessageType.O) ? NextChunk(query) : base.HandleResponse(query, sent, response);
            return next;
        }

        public override string ToString()
        {
            return "Run Copy From";
        }
    }
}
