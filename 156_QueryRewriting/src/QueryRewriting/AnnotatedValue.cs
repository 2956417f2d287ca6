/*
 * Reads and writes a context-tagged element that holds a value read with ReadValueBytes, an
 * optional GeneralizedTime label and an optional AnnotationBlock. ReadTagged and WriteTagged take
 * the tag from the caller, and both must be given the same tag.
 */
namespace QueryRewriting
{
    ///////////////////////////////////////////////////////////////////////
    internal sealed class AnnotatedValue
    {
        public byte[] Value = CryptoSettings.a;
        public string Label = null;
        public AnnotationBlock Annotation = null;

        public void ReadTagged(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            this.Value = parser.ReadValueBytes();
            if (parser.HasMoreChildren())
            {
                // ReadTag only peeks at the next tag, so a non-time element is left in place for
                // the annotation check below; a value followed by an annotation but no label still
                // parses.
                if (parser.ReadTag() == 0x18)
                {
                    this.Label = parser.ReadGeneralizedTimeString();
                }
                if (parser.HasMoreChildren())
                {
                    this.Annotation = new AnnotationBlock();
                    this.Annotation.ReadFrom(parser);
                }
            }

            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteOctetString(this.Value);
            if (Label != null)
            {
                builder.WriteGeneralizedTimeString(this.Label);
            }
            if (this.Annotation != null)
            {
                this.Annotation.WriteTo(builder);
            }

            builder.EndElement();
        }
    } // class

    ///////////////////////////////////////////////////////////////////////
}
