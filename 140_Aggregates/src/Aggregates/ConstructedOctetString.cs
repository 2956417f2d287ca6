/*
 * Keeps the raw bytes spanned by decoding an RdnSequence2 and writes those bytes back verbatim
 * when Content is set. Encode falls back to encoding Chunks only while Content is null. Decode
 * returns the offset unchanged if X is already false.
 */
namespace Aggregates
{
    internal sealed class ConstructedOctetString : Asn1Element
    {
        public ConstructedOctetString() {}
        public override void Encode(Asn1Writer writer)
        {
            bool flag = Content == null;
            if (!flag)
            {
                writer.u(Content);
            }
            else
            {
                Chunks.Encode(writer);
            }
        }
        public override int Decode(byte[] buffer, int offset)
        {
            int start;
            byte[] combined;
            int result;
            bool flag = !X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                start = offset;
                offset = Chunks.Decode(buffer, offset);
                flag = !(Content == null);
                // Each decode appends the span it consumed to Content instead of replacing it,
                // older bytes first. A 5-byte Content plus a decode that consumes 7 bytes gives a
                // 12-byte array.
                if (!flag)
                {
                    Content = Asn1Utils.M(buffer, start, offset - start);
                }
                else
                {
                    combined = new byte[Content.Length + (offset - start)];
                    BufferUtil.F(Content, 0, combined, 0, Content.Length);
                    BufferUtil.F(buffer, start, combined, Content.Length, offset - start);
                    Content = combined;
                }
                // X mirrors the result of the Chunks decode, even though Content was already
                // extended.
                X = Chunks.X;
                result = offset;
            }
            return result;
        }
        internal byte[] Content = null;
        internal RdnSequence2 Chunks = new RdnSequence2();
    }
}
