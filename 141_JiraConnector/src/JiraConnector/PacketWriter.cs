/*
 * Forwards each write, mode and framing call to h, so callers use one writer while h does the
 * work. Flush also flushes the base first, and BeginSegment may write a pending value before the
 * segment starts.
 */
namespace JiraConnector
{
    internal sealed class PacketWriter : skZ, spn
    {
        public void WriteBytes(byte[] data, int offset, int count)
        {
            h.WriteBytes(data, offset, count);
        }

        public void WriteByte(int id)
        {
            h.WriteByte(id);
        }
        
        public void Finish()
        {
            h.Finish();
        }

        public void WriteString(string dbname)
        {
            h.WriteString(dbname);
        }

        public void WriteInt64(long len)
        {
            h.WriteInt64(len);
        }

        public void SetBuffered(bool b)
        {
            h.SetBuffered(b);
        }

        public void SetCompressed(bool b)
        {
            h.SetCompressed(b);
        }

        public override void Flush()
        {
            base.Flush();
            h.Flush();
        }

        public void WriteCount(int b)
        {
            h.WriteCount(b);
        }

        public void Reset()
        {
            h.Reset();
        }

        public void BeginSegment(Frame b)
        {
            // A nonzero kil is handled once: it goes to n.m and F.S, is written through h as a
            // 64-bit integer, then is reset to zero so later segments skip this block.
            if (kil != 0)
            {
                n.m(kil);
                F.S(kil);
                h.WriteInt64(kil);
                h.f();
                kil = 0;
            }
            // Runs after any pending kil has been written, so that value comes before the new
            // segment's data.
            h.BeginSegment(b);
        }
    }
}
