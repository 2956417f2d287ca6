/*
 * Response stream that gathers a reply into one buffer and lets a reader take it out in pieces. hP
 * appends incoming bytes at the write offset cym while holding lock cyl, then calls uhr.s on that
 * lock. AS holds the same lock and waits until unread bytes exist, the limit uhr.U passes, or
 * cyo.Ec() turns false. It then copies up to receiver.Length bytes, starting just after the read
 * index cyn.
 */
using System;
using dgp200P;

namespace dgp200P
{
    internal sealed class uIf : uhr
    {
        private byte[] buffer;
        private static byte[] emptyBuffer = new byte[0];

        public uIf(uhW parent) : base(parent)
        {
            // The shared empty array marks that no buffer has been allocated yet.
            this.buffer = uIf.emptyBuffer;
        }

        public override int hP(byte[] msg, int offset, int length)
        {
            bool check;
            check = 0 == this.buffer.Length;
            if (check)
            {
                // The buffer is allocated at size V on the first write only.
                this.buffer = new byte[this.V];
            }
            lock (this.cyl)
            {
                YWc.k(msg, offset, this.buffer, this.cym, length);
                this.cym += length;
                uhr.s(this.cyl);
            }
            return length;
        }

        public override int AS(byte[] receiver)
        {
            int result;
            // cyn is the index of the last byte already read, so the unread count is cym - cyn -
            // 1. For example, cym=10 and cyn=3 give 6 bytes starting at index 4. Reading is over
            // once cyn reaches the end of the buffer after some data was written.
            bool exhausted = this.cyn + 1 >= this.buffer.Length && this.cym > 0;
            if (exhausted)
            {
                result = -1;
            }
            else
            {
                int available;
                lock (this.cyl)
                {
                    long now = YWc.M();
                    long deadline = now + uhr.U;
                    // A U of zero or less means no deadline; each wait step passes 100 to uhr.a.
                    while (this.cym - this.cyn - 1 <= 0 && (uhr.U <= 0 || now <= deadline) && this.cyo.Ec())
                    {
                        uhr.a(this.cyl, 100);
                        now = YWc.M();
                    }
                    available = this.cym - this.cyn - 1;
                }
                // If nothing is available while cyo.Ec() is still true, the deadline has passed
                // and the timeout is thrown; otherwise -1 signals the end.
                if (0 == available)
                {
                    if (this.cyo.Ec())
                    {
                        throw new System.Exception(uNS.D("Receiving response packet has timed out.", new object[0]));
                    }
                    result = -1;
                }
                else
                {
                    int num;
                    // At most receiver.Length bytes are copied; the rest stays for the next call.
                    if (available > receiver.Length)
                    {
                        num = receiver.Length;
                    }
                    else
                    {
                        num = available;
                    }
                    YWc.k(this.buffer, this.cyn + 1, receiver, 0, num);
                    this.cyn += num;
                    result = num;
                }
            }
            return result;
        }
    }
}
