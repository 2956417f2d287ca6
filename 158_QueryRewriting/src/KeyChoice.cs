/*
 * Chooses between a [0] TaggedOptionalAlgorithm (tag 160) and an IssuerAndSerialNumber for any
 * other tag. KeyEncryptionInfo reads it first in its sequence.
 */
namespace QueryRewriting
{
    internal sealed class KeyChoice
    {
        public IssuerAndSerialNumber ExplicitKey = null;
        public TaggedOptionalAlgorithm TaggedKey = null;

        public void ReadKeyChoice(AsnParser a)
        {
            int tag = a.PeekTag();

            if (tag == 160)
            {
                TaggedKey = new TaggedOptionalAlgorithm();
                TaggedKey.ReadTaggedOptionalAlgorithm(a, tag);
            }
            else
            {
                this.ExplicitKey = new IssuerAndSerialNumber();
                this.ExplicitKey.Decode(a);
            }
        }

        public void WriteKeyChoice(AsnBuilder a)
        {
            // ExplicitKey is preferred and TaggedKey is written back under 160; nothing is emitted
            // when both are null.
            if (this.ExplicitKey != null)
                this.ExplicitKey.Encode(a);
            else if (TaggedKey != null)
                TaggedKey.WriteTaggedOptionalAlgorithm(a, 160);
        }        
    }
}
