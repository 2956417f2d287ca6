/*
 * Chooses between a primitive [0] key (tag 128), read as raw content, and an IssuerAndSerialNumber
 * for any other tag. Writing prefers ImplicitKey and writes nothing when both fields are null.
 */
namespace QueryRewriting
{
    internal sealed class ImplicitKeyChoice
    {
        public byte[] ImplicitKey = null;
        public IssuerAndSerialNumber ExplicitKey = null;

        public void ReadImplicitKeyChoice(AsnParser a)
        {
            int tag = a.PeekTag();
            if (tag == 128)
                this.ImplicitKey = a.ReadContent();
            else
            {
                this.ExplicitKey = new IssuerAndSerialNumber();
                this.ExplicitKey.Decode(a);
            }
        }

        public void WriteImplicitKeyChoice(AsnBuilder a)
        {
            if (this.ImplicitKey != null)
                a.WriteElement(128, this.ImplicitKey);
            else if (ExplicitKey != null)
                this.ExplicitKey.Encode(a);
        }        
    }
}
