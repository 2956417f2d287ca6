/*
 * Routes reply bytes that arrive in chunks of any size to per-request uhr streams, which are
 * registered with cU and removed with j. hE joins leftover pending bytes with the new chunk, then
 * calls ProcessChunk repeatedly. With no active header, ProcessChunk reads a 36-byte header and
 * finds the stream by the header's e(). It forwards the header and then the u() - 36 body bytes to
 * that stream. header, remaining and current carry a partly received message across calls; Reset
 * clears the first two once a message is complete.
 */
using dgp200P;

namespace dgp200P
{
    internal class urJ : urd
    {
        private int remaining = 0;
        /// <summary>
        /// Keyed by request id written as decimal text.
        /// </summary>
        private YlQ<string, uhr> responses = new YlQ<string, uhr>();
        private uhf header = null;
        private Yac pending = new Yac();
        private uhr current = null;

        public urJ()
        {
            this.Reset();
        }

        public void cU(int requestID, uhr resp)
        {
            this.responses.a("" + requestID, resp);
        }

        public void j(int requestID)
        {
            this.responses.R("" + requestID);
        }

        private int ProcessChunk(byte[] m, int offset, int length)
        {
            int consumed;
            consumed = 0;

            bool check;
            check = null == this.header;
            if (check)
            {
                // With no active header and fewer than 36 bytes, the bytes are kept in pending and
                // 0 is returned, which ends hE's loop until more data arrives.
                check = length >= 36;
                if (check)
                {
                    urE msg = uNN.u(m, offset);
                    this.header = msg.M();
                    check = this.responses.ContainsKey("" + msg.M().e());
                    if (check)
                    {
                        this.current = this.responses.L("" + msg.M().e());
                    }
                    else
                    {
                        // An unknown id clears the state and throws.
                        Reset();
                        throw uNS.u("ResponseDispatcher", "Unable to find the requestID {0}.", new object[]
                        {
                            msg.M().e()
                        });
                    }
                    // current.j receives the total u() before any bytes are forwarded.
                    this.current.j(msg.M().u());
                    this.remaining = msg.M().u();
                    byte[] headerBytes;
                    headerBytes = new byte[36];
                    YWc.k(m, offset, headerBytes, 0, headerBytes.Length);
                    this.current.hP(headerBytes, 0, headerBytes.Length);
                    // remaining becomes the body size, so u()=100 leaves 64.
                    this.remaining -= headerBytes.Length;
                    consumed += headerBytes.Length;
                    offset += headerBytes.Length;
                    length -= headerBytes.Length;
                }
                else
                {
                    this.pending.hn(m, offset, length);
                    int result;
                    result = consumed;
                    return result;
                }
            }
            // The rest of the message lies in this chunk: exactly remaining bytes are forwarded,
            // then Reset makes the next call read a new header. Example: after a header,
            // remaining=64 and length=164 consume 36+64 and leave 100 bytes for the next loop
            // pass.
            check = this.remaining <= length;
            if (check)
            {
                byte[] body = new byte[this.remaining];
                YWc.k(m, offset, body, 0, this.remaining);
                this.current.hP(body, 0, body.Length);
                consumed += body.Length;
                this.Reset();
            }
            else
            {
                // The message continues past this chunk, so all length bytes go to current; at
                // offset 0 the array m is passed without copying.
                check = 0 == offset;
                if (check)
                {
                    this.current.hP(m, 0, length);
                    this.remaining -= length;
                    consumed += length;
                }
                else
                {
                    byte[] part = new byte[length];
                    YWc.k(m, offset, part, 0, part.Length);
                    this.current.hP(part, 0, part.Length);
                    this.remaining -= part.Length;
                    consumed += part.Length;
                }
            }
            int result2;
            result2 = consumed;
            return result2;
        }

        public bool hE(byte[] m, int offset, int length)
        {
            byte[] data = null;
            bool result = false;
            bool check;
            // Pending bytes come first and the new chunk is appended; the merged array is then
            // parsed from 0 and pending is cleared.
            check = this.pending.v() > 0L;
            if (check)
            {
                this.pending.hn(m, offset, length);
                data = this.pending.e();
                offset = 0;
                length = data.Length;
                this.pending.t();
            }
            else
            {
                data = m;
            }

            int num;
            // The loop stops when ProcessChunk returns 0 or the whole chunk is consumed.
            while ((num = this.ProcessChunk(data, offset, length)) > 0)
            {
                offset += num;
                length -= num;
                check = length == 0;
                if (check)
                {
                    break;
                }
            }
            // Always returns true.
            result = true;
            return result;
        }

        private void Reset()
        {
            this.header = null;
            this.remaining = 0;
        }
    }
}
