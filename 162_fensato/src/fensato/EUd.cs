/*
 * Splits an incoming byte stream into frames and routes each frame's header and body to the EUC
 * registered under its stream id. Q reads a header, keeping partial header bytes in header across
 * calls, then sizes the target EUC. It copies body bytes until remaining reaches zero and then
 * resets for the next frame. JC calls Q until a chunk is used up. Stream ids must be registered
 * with b before their frames arrive, and Q(string) removes them.
 */
using evdefen.tds;
using System;

namespace fensato
{
    internal class EUd : EUT
    {
        private EUC current = null;
        private int remaining = 0;
        private EEI header = null;

        private OJM<string, EUC> streams = new OJM<string, EUC>();
        
        public EUd()
        {
            this.V();
        }
        
        public bool JC(byte[] data, int offset, int count)
        {
            bool result;
            // An empty chunk returns at once; otherwise Q would read data[offset] when no header
            // is pending.
            if (count == 0)
            {
                result = true;
            }
            else
            {
                while (count != 0)
                {
                    int read;
                    if ((read = this.Q(data, offset, count)) > 0)
                    {
                        offset += read;
                        count -= read;
                        continue;
                    }
                    break;
                }
                result = true;
            }
            return result;
        }
        
        public int Q(byte[] data, int offset, int count)
        {
            int consumed = 0;
            if (this.current == null)
            {
                byte[] pending = this.header.b();
                int available;
                byte version;
                if (pending.Length > 0)
                {
                    available = pending.Length + count;
                    // The high bit of the version byte is cleared before EIJ.K picks the header
                    // length.
                    version = (byte)(pending[0] & 127);
                }
                else
                {
                    available = count;
                    version = (byte)(data[offset] & 127);
                }
                int headerLength = EIJ.K(version);
                // Too few bytes for a full header: all of them are stored and reported as
                // consumed, and a later call completes the header.
                if (available < headerLength)
                {
                    this.header.g(data, offset, count);
                    return count;
                }
                byte[] frameHeader = new byte[headerLength];
                int pendingLength = pending.Length;
                EOT.L(pending, 0, frameHeader, 0, pendingLength);
                int needed = headerLength - pendingLength;
                EOT.L(data, offset, frameHeader, pendingLength, needed);
                offset += needed;
                count -= needed;
                consumed += needed;
                Edy frame = EIJ.m(new EJV(frameHeader));
                string streamId = frame.W + "";
                if (this.streams.ContainsKey(streamId))
                {
                    this.current = this.streams.m(streamId);
                    // The EUC is sized for header plus body and receives the header first, so its
                    // reader sees the whole frame.
                    this.current.w(frameHeader.Length + frame.M);
                    this.current.V(frameHeader, 0, frameHeader.Length);
                    this.remaining = frame.M;
                }
                else
                {
                    // A frame for an unregistered stream id throws, leaving current null and the
                    // stored header bytes in place.
                    throw new System.Exception("Unable to find the stream id '" + frame.W + "'");
                }
            }
            // Example: if EIJ.K gives 9 and the body is 20 bytes, a 15-byte chunk uses 9 bytes for
            // the header and 6 for the body, returns 15 and leaves remaining at 14.
            if (this.remaining <= count)
            {
                this.current.V(data, offset, this.remaining);
                consumed += this.remaining;
                this.V();
                return consumed;
            }
            this.current.V(data, offset, count);
            this.remaining -= count;
            return consumed + count;
        }

        public void b(string streamId, EUC response)
        {
            this.streams.n(streamId, response);
        }
        public void Q(string streamId)
        {
            this.streams.U(streamId);
        }

        private void V()
        {
            this.current = null;
            this.remaining = 0;
            if (this.header == null)
            {
                this.header = new EEI();
            }
            else
            {
                this.header.P();
            }
        }
    }
}
