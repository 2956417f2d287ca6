/*
 * Keeps a copy of its content bytes and, when that copy exists, writes it back through P(Content,
 * k) instead of the RawIntegerElement encoding. With Content null the base encoding runs instead.
 */
namespace Aggregates
{
    internal sealed class PrimitiveOctetString : RawIntegerElement
    {
        public PrimitiveOctetString() {}
        public override void Encode(Asn1Writer writer)
        {
            bool flag = Content == null;
            if (!flag)
            {
                writer.P(Content, k);
            }
            else
            {
                base.Encode(writer);
            }
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            int result;
            // The copy is taken only when f is positive, and before the base decode runs, so a
            // zero-length field leaves Content null.
            bool flag = this.f <= 0;
            if (!flag)
            {
                Content = Asn1Utils.M(buffer, offset, this.f);
            }
            result = base.DecodeContent(buffer, offset);
            return result;
        }
        internal byte[] Content = null;
    }
}
