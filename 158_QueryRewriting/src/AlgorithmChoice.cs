/*
 * Holds one of two encodings, chosen on read by the next tag: 161 goes to an AlgorithmIdentifier
 * read under that tag, any other tag to an AsnValue. CertificateBundle and SignedData keep lists
 * of these as Crls.
 */
namespace QueryRewriting
{
    internal sealed class AlgorithmChoice
    {
        public void ReadAlgorithmChoice(AsnParser decoder)
        {
            int tag = decoder.PeekTag();
            if (tag == 161)
            {
                TaggedAlgorithm = new AlgorithmIdentifier();
                TaggedAlgorithm.ReadAlgorithmIdentifier(decoder, 161);
            }
            else
            {
                DirectAlgorithm = new AsnValue();
                DirectAlgorithm.W(decoder);
            }
        }
        
        public void WriteAlgorithmChoice(AsnBuilder encoder)
        {
            // DirectAlgorithm wins if both fields are set, and nothing is written if neither is.
            if (DirectAlgorithm != null)
                DirectAlgorithm.A(encoder);
            else if (TaggedAlgorithm != null)
                TaggedAlgorithm.WriteAlgorithmIdentifier(encoder, 161);
        }

        public AsnValue DirectAlgorithm = null;
        public AlgorithmIdentifier TaggedAlgorithm = null;
    }
}
