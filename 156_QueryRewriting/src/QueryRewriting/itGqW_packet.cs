/*
 * Parses and rebuilds the timestamp-info structure and a family of small structures used by the
 * envelope choices. TimestampInfo reads a version, an OID, an AlgorithmAndParams, a value and a
 * GeneralizedTime, then optional parts recognised by tag in a fixed order. TaggedEnvelope,
 * ChoiceEntry and ChoiceValue build on LabeledValue, AnnotationBlock and AnnotatedValue. Every
 * writer mirrors its reader's order, with null fields marking absent optional parts.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{

    ///////////////////////////////////////////////////////////////////////
    internal sealed class TimestampInfo
    {
        /// <summary>
        /// Version defaults to 1 and Policy to empty for objects built in code; ReadFrom overwrites
        /// both.
        /// </summary>
        public int Version = 1;
        public string Policy = "";
        public AlgorithmAndParams MessageImprintAlgorithm = new AlgorithmAndParams();
        public byte[] HashedMessage = CryptoSettings.a;
        public string SerialNumber = "";
        public IntegerParameterSet Accuracy = null;
        public bool Ordering = false;
        public byte[] Nonce = null;
        public TsaLocation Tsa = null;

        /// <summary>
        /// Extensions is null when the [1] block is absent, and WriteTo writes the block only when
        /// it is non-null.
        /// </summary>
        public List<ExtensionItem> Extensions = null;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // The fixed part is the version, the policy OID, MessageImprintAlgorithm,
            // HashedMessage, and the GeneralizedTime stored in SerialNumber.
            this.Version = parser.ReadInt32();
            this.Policy = parser.ReadOid();

            this.MessageImprintAlgorithm.ReadFrom(parser);

            this.HashedMessage = parser.ReadValueBytes();

            this.SerialNumber = parser.ReadGeneralizedTimeString();

            // Optional parts must follow in this order: a SEQUENCE (0x30) accuracy, a BOOLEAN
            // (0x01) ordering flag, an INTEGER (0x02) nonce, the [0] TSA location, and [1]
            // extensions. A part that appears out of order is not picked up by these checks.
            if (parser.HasMoreChildren())
            {
                if (parser.ReadTag() == 0x30)
                {
                    this.Accuracy = new IntegerParameterSet();
                    this.Accuracy.ReadFrom(parser);
                }
                // Every later check starts with HasMoreChildren, so the sequence may end after any
                // optional part.
                if (parser.HasMoreChildren() && parser.ReadTag() == 0x01)
                {
                    this.Ordering = parser.ReadBoolean();
                }
                if (parser.HasMoreChildren() && parser.ReadTag() == 0x02)
                {
                    this.Nonce = parser.ReadValueBytes();
                }
                if (parser.HasMoreChildren() && parser.ReadTag() == 0xA0)
                {
                    // The [0] wrapper is opened and closed here around the TSA reader, matching
                    // the BeginElement/EndElement pair in WriteTo.
                    parser.ExpectTag(0xA0);
                    this.Tsa = new TsaLocation();
                    this.Tsa.X(parser);
                    parser.EndElement();
                }
                if (parser.HasMoreChildren() && parser.ReadTag() == 0xA1)
                {
                    this.Extensions = new List<ExtensionItem>();
                    ExtensionItem.U(parser, 0xA1, this.Extensions);
                }
            }

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(this.Version);
            builder.WriteOidString(this.Policy);

            this.MessageImprintAlgorithm.WriteTo(builder);

            // HashedMessage is written as an element with INTEGER tag 0x02, the same encoding as
            // the nonce.
            builder.WriteElement(0x02, this.HashedMessage);

            builder.WriteGeneralizedTimeString(this.SerialNumber);

            if (this.Accuracy != null)
            {
                this.Accuracy.WriteTo(builder);
            }
            // Ordering is written only when true, so the false default never appears in output and
            // reads back as false.
            if (Ordering)
            {
                builder.WriteBoolean(Ordering);
            }
            if (Nonce != null)
            {
                builder.WriteElement(0x2, Nonce);
            }
            if (Tsa != null)
            {
                builder.BeginElement(0xA0);
                Tsa.t(builder);
                builder.EndElement();
            }

            if (Extensions != null)
            {
                ExtensionItem.N(Extensions, 0xA1, builder);
            }

            builder.EndSequence();

        }

    } // class

    /// <summary>
    /// An OCTET STRING, an optional GeneralizedTime, and an optional AnnotationBlock.
    /// </summary>
    internal sealed class LabeledValue
    {
        public byte[] Payload = CryptoSettings.a;
        public string Label = null;
        public AnnotationBlock Annotation = null;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // ReadTag peeks, so a non-time element after the payload is not consumed and is then
            // read as the AnnotationBlock.
            this.Payload = parser.ReadValueBytes();

            if (parser.HasMoreChildren())
            {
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

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOctetString(this.Payload);

            // Annotation is written even when Label is null; ReadFrom checks the tag before
            // reading a time.
            if (Label != null)
            {
                builder.WriteGeneralizedTimeString(this.Label);
            }
            if (this.Annotation != null)
            {
                this.Annotation.WriteTo(builder);
            }

            builder.EndSequence();
        }
    } // class

    /// <summary>
    /// An OID with an optional value. The value is read as the whole encoded element, tag and
    /// length included, and written back unchanged as raw content.
    /// </summary>
    internal sealed class AnnotationBlock
    {
        public string Name = "";
        public byte[] Extra = null;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Name = parser.ReadOid();

            // Extra stays null when only the OID is present, and WriteTo then writes the OID
            // alone.
            if (parser.HasMoreChildren())
            {
                this.Extra = parser.ReadOctetString();
            }

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(this.Name);

            if (this.Extra != null)
            {
                builder.WriteRawContent(this.Extra);
            }

            builder.EndSequence();
        }
    } // class

    internal sealed class TaggedEnvelope
    {
        /// <summary>
        /// The default revision of 4 only matters for objects built in code; ReadTagged replaces
        /// it.
        /// </summary>
        public int Revision = 4;
        public LabeledValue Labeled = new LabeledValue();
        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public byte[] Seal = CryptoSettings.a; // encryptedKey

        public void ReadTagged(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag); // context specific, constructed

            // The order is revision, the LabeledValue SEQUENCE, Algorithm, then Seal. Seal is read
            // with ReadRawValue and written with WriteOctetString.
            this.Revision = parser.ReadInt32();
            this.Labeled.ReadFrom(parser);
            this.Algorithm.Decode(parser);
            this.Seal = parser.ReadRawValue();

            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteInteger(this.Revision);
            this.Labeled.WriteTo(builder);
            this.Algorithm.Encode(builder);
            builder.WriteOctetString(this.Seal);

            builder.EndElement();
        }
    } // class

    internal sealed class ChoiceEntry
    {
        public ChoiceValue Choice = new ChoiceValue();
        public byte[] Data = CryptoSettings.a; // encryptedKey

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // The choice comes first and is resolved by peeking at its tag inside ChoiceValue; the
            // data value follows.
            this.Choice.ReadFrom(parser);
            this.Data = parser.ReadValueBytes();

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            this.Choice.WriteTo(builder);
            builder.WriteOctetString(this.Data);

            builder.EndSequence();

        }
    } // class

    internal sealed class ChoiceValue
    {
        public PrimitiveValue Primitive = null;
        public AnnotatedValue Annotated = null;

        public void ReadFrom(Asn1Parser parser)
        {
            // Only 0xA0 selects AnnotatedValue, which is read under that same tag; every other tag
            // goes to PrimitiveValue.
            int tag = parser.ReadTag();
            if (tag == 0xA0) // may be choice
            {
                this.Annotated = new AnnotatedValue();
                this.Annotated.ReadTagged(parser, tag);
            }
            else
            {
                this.Primitive = new PrimitiveValue();
                this.Primitive.Y(parser);
            }
        }

        public void WriteTo(Asn1Builder builder)
        {
            // Primitive wins if both are set; with neither set, nothing is written.
            if (Primitive != null)
                this.Primitive.D(builder);
            else if (Annotated != null)
                this.Annotated.WriteTagged(builder, 0xA0);
        }

    } // class

    ///////////////////////////////////////////////////////////////////////
}
