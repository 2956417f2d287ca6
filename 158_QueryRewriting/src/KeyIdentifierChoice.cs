/*
 * Picks one of three forms by the next tag: 128 (primitive [0]) gives raw ImplicitKey bytes, 161
 * gives a ContentWithIdentifier read under that tag, and any other tag gives an
 * IssuerAndSerialNumber. KeyAgreementInfo reads it inside its explicit [0] wrapper.
 */
namespace QueryRewriting
{
    internal sealed class KeyIdentifierChoice
    {
        public IssuerAndSerialNumber ExplicitKey = null;
        public byte[] ImplicitKey = null;
        public ContentWithIdentifier ContentKey = null;

        public void ReadKeyIdentifierChoice(AsnParser a)
        {
            int tag = a.PeekTag();

            if (tag == 128)
                ImplicitKey = a.ReadContent();
            else if (tag == 161)
            {
                ContentKey = new ContentWithIdentifier();
                ContentKey.ReadImplicitContent(a, tag);
            }
            else
            {
                ExplicitKey = new IssuerAndSerialNumber();
                ExplicitKey.Decode(a);
            }
        }

        public void WriteKeyIdentifierChoice(AsnBuilder a)
        {
            // Write checks ExplicitKey, then ImplicitKey, then ContentKey, and emits nothing if
            // all three are null.
            if (ExplicitKey != null)
                ExplicitKey.Encode(a);
            else if (ImplicitKey != null)
                a.WriteElement(128, ImplicitKey);
            else if (ContentKey != null)
                ContentKey.WriteImplicitContent(a, 161);
        }        
    }
}
