/*
 * Generic driver for one protocol command. R stores the command and stream, calls DU, and returns
 * the first request from Dm. O then loops: it batches that request with any chain Tp produces,
 * writes the batch in one buffered call, reads one reply, hands it to Te, and asks Fo for the next
 * request. q, u and Y manage a single pending message made by TZ and released through L.
 * Subclasses supply Fo and Dm and may override the other hooks, most of which default to doing
 * nothing or returning null or false.
 */
using frp240r;
#nullable disable

#region

using System;

#endregion

namespace frp240r
{
    internal abstract class ObM<TCommand> : ObK
        where TCommand : YJS
    {
        /// <summary>
        /// A null result ends O's loop; any non-null value is batched and sent on the next pass.
        /// </summary>
        protected internal abstract OFH Fo(TCommand command, OFH request, OGr response);

        /// <summary>
        /// Called once from R to supply the first request of the exchange.
        /// </summary>
        protected internal abstract OFH Dm(TCommand command);

        public Ydr f()
        {
            Ydr result = stream;
            return result;
        }

        /// <summary>
        /// Example: if Dm gives A, Tp(A) gives B and Tp(B) gives null, then A and B go out in one
        /// write, one reply is read, and Fo receives B with it.
        /// </summary>
        internal void O(OFH request, Ydr output)
        {
            OFH message = request;
            while (message != null)
            {
                batch.Add(message);
                OFH next = NextRequest(message);
                while (next != null)
                {
                    message = next;
                    batch.Add(message);
                    next = NextRequest(message);
                }
                Send(batch, output);
                batch.Clear();
                // After an OSO or OFr the loop returns without reading a reply, even though Fo was
                // never consulted.
                if (message is OSO || message is OFr)
                {
                    return;
                }
                // Te runs on the reply before Fo, so state that Te sets, such as a pending
                // message, is already visible to Fo.
                OGr response = Read(output);
                Handle(response);
                message = Respond(message, response);
            }
        }

        private OFH NextRequest(OFH request)
        {
            OFH next = Tp(command, request);
            return next;
        }

        private OFH Respond(OFH request, OGr response)
        {
            OFH next = Fo(command, request, response);
            return next;
        }

        private void Handle(OGr response)
        {
            Te(command, response);
        }

        /// <summary>
        /// Messages whose AK() matches FrontendMessageType.K are skipped. The rest are bound to the
        /// command through f, serialized by c, and appended to the shared buffer so the whole batch
        /// leaves in a single output.t call.
        /// </summary>
        private void Send(JMJ<OFH> messages, Ydr output)
        {
            int length = 0;
            OHz<OFH> items = messages.B();
            try
            {
                while (items.MoveNext())
                {
                    OFH message = items.Current;
                    if (message.AK().W(FrontendMessageType.K))
                    {
                        continue;
                    }
                    message.f(null, (YJS)command);
                    if (YTc.K)
                    {
                        object[] parts = new object[6];
                        parts[0] = "connection(";
                        parts[1] = command.n().AJ();
                        parts[2] = ") [";
                        parts[3] = ToString();
                        parts[4] = "]";
                        parts[5] = message;
                        YTc.t(6, command.n(), "Client: {0}", new object[] { string.Concat(parts) });
                    }
                    byte[] data = message.c();
                    int end = length + data.Length;
                    // Growth allocates twice the needed size and copies the bytes gathered so far;
                    // for example, with 80 bytes held and a 50-byte message, end is 130, so a
                    // 260-byte buffer replaces the 100-byte one.
                    if (end > buffer.Length)
                    {
                        byte[] larger = new byte[end * 2];
                        OHr.a(buffer, 0, larger, 0, length);
                        buffer = larger;
                    }
                    OHr.a(data, 0, buffer, length, data.Length);
                    length = end;
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            // When every message was skipped or serialized to nothing, no write is made.
            if (length > 0)
            {
                output.t(buffer, length);
            }
        }

        private OGr Read(Ydr input)
        {
            OGr response = OGr.R((YJS)command, input, ToString());
            return response;
        }

        private void Announce()
        {
            DU(command);
        }

        /// <summary>
        /// Must run before O, k, q and u, because they all read the command field set here.
        /// </summary>
        internal OFH R(TCommand target, Ydr output)
        {
            command = target;
            stream = output;
            Announce();
            OFH request = Dm(target);
            return request;
        }

        internal bool k()
        {
            bool result = Do(command);
            return result;
        }

        /// <summary>
        /// TZ is asked to flush only when both the caller's flag and command.AH() hold. The pending
        /// message is overwritten even when TZ returns null.
        /// </summary>
        internal void q(bool flush)
        {
            pendingMessage = TZ(command, flush && command.AH());
        }

        /// <summary>
        /// Returns the pending message after L has seen it, and clears it in the finally even if L
        /// throws.
        /// </summary>
        internal OFH u()
        {
            try
            {
                return L(command, pendingMessage);
            }
            finally
            {
                pendingMessage = null;
            }
        }

        internal bool Y()
        {
            bool hasPending = pendingMessage != null;
            return hasPending;
        }

        protected internal virtual void DU(TCommand command)
        {
        }

        protected internal virtual bool Te(TCommand command, OGr response)
        {
            bool result = false;
            return result;
        }

        protected internal virtual OFH Tp(TCommand command, OFH request)
        {
            OFH next = null;
            return next;
        }

        protected internal virtual OFH TZ(TCommand command, bool flush)
        {
            OFH message = null;
            return message;
        }

        protected internal virtual OFH L(TCommand command, OFH message)
        {
            OFH result = message;
            return result;
        }

        protected internal virtual bool Do(TCommand command)
        {
            bool result = false;
            return result;
        }

        private TCommand command;

        private Ydr stream;

        /// <summary>
        /// At most one message is pending at a time; it is set through q and cleared by u.
        /// </summary>
        private OFH pendingMessage = null;

        /// <summary>
        /// Reused across Send calls and only ever grown, starting at 100 bytes.
        /// </summary>
        private byte[] buffer = new byte[100];

        /// <summary>
        /// Cleared after each Send, so it holds only the current request chain.
        /// </summary>
        private JMJ<OFH> batch = new JMJ<OFH>();
    }
}
